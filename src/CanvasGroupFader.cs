/*
 * Moves a CanvasGroup's alpha toward a target at a constant rate each frame, so a Fade call
 * finishes in the given seconds, and then runs its optional callback once.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupFader : MonoBehaviour {
    private CanvasGroup canvasGroup;
    private bool fading = false;
    private Action onDone;
    private float speed;
    private float target;

    public float Alpha {
        get { return canvasGroup.alpha; }
        set { canvasGroup.alpha = value; }
    }

    public void Fade(float alpha, float seconds, Action onDone = null) {
        target = alpha;
        // The rate is distance over time, so going from alpha 0.2 to 1 in 0.4 seconds gives 2 per
        // second.
        speed = Mathf.Abs(alpha - Alpha) / seconds;
        this.onDone = onDone;
        fading = true;
    }

    private void Awake() {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update() {
        if (fading) {
            Alpha = Mathf.MoveTowards(Alpha, target, speed * Time.deltaTime);
            if (Alpha == target) {
                // This is cleared before the callback runs, so the callback may start another
                // Fade.
                fading = false;
                if (onDone != null) {
                    onDone();
                }
            }
        }
    }
}
