/*
 * Stores volume per exposed AudioMixer parameter as a linear amplitude in PlayerPrefs, and applies
 * it to the mixer in decibels. Static Load reapplies saved values at startup. Each component
 * instance binds a slider to one parameter, so moving the slider applies and saves the value.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class VolumeOption : MonoBehaviour {
    /// <summary>
    /// Loaded once from Resources as AudioMixer; if it is missing, SetVolumeAmplitude returns
    /// without applying or saving.
    /// </summary>
    private static AudioMixer audioMixer;

#pragma warning disable 0649

    [SerializeField]
    private Slider slider;

    [SerializeField]
    private string exposedParameterName;

#pragma warning restore 0649

    public static float GetVolumeAmplitude(string exposedParameterName) {
        if (string.IsNullOrEmpty(exposedParameterName)) {
            return 1;
        }
        // A parameter with no saved value defaults to amplitude 1, which is 0 dB.
        return PlayerPrefs.GetFloat(exposedParameterName, 1);
    }

    public static void Load(string exposedParameterName) {
        if (string.IsNullOrEmpty(exposedParameterName)) {
            return;
        }
        SetVolumeAmplitude(exposedParameterName, GetVolumeAmplitude(exposedParameterName));
    }

    public static void SetVolumeAmplitude(string exposedParameterName, float value) {
        if (string.IsNullOrEmpty(exposedParameterName)) {
            return;
        }

        AudioMixer audioMixer = GetAudioMixer();
        if (audioMixer == null) {
            return;
        }

        // The mixer takes decibels, for example an amplitude of 0.5 becomes -6 dB, and 0 becomes
        // -80 dB after clamping.
        audioMixer.SetFloat(exposedParameterName, ToDecibels(value));
        PlayerPrefs.SetFloat(exposedParameterName, value);
        // Saved on every change, so each slider movement writes PlayerPrefs.
        PlayerPrefs.Save();
    }

    private static AudioMixer GetAudioMixer() {
        if (audioMixer == null) {
            audioMixer = Resources.Load<AudioMixer>("AudioMixer");
        }
        return audioMixer;
    }

    private static float ToAmplitude(float decibels) {
        return Mathf.Clamp01(Mathf.Pow(decibels, decibels / 10));
    }

    private static float ToDecibels(float amplitude) {
        // Uses 20·log10 of the amplitude, clamped to the mixer range of -80 to 0 dB.
        return Mathf.Clamp(20 * Mathf.Log(amplitude, 10), -80, 0);
    }

    private void InitSlider() {
        if (slider == null || string.IsNullOrEmpty(exposedParameterName)) {
            return;
        }

        // The listener is added before the slider value is set, so restoring the saved value can
        // itself trigger an apply and a save.
        slider.onValueChanged.AddListener((value) => {
            SetVolumeAmplitude(exposedParameterName, value);
        });
        slider.value = GetVolumeAmplitude(exposedParameterName);
    }

    private void Start() {
        InitSlider();
    }
}
