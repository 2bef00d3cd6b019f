/*
 * Checks the main menu and the small shared parts: the way into single-player or the lobby, the
 * version label, layout by screen size, dialog fading, volume, the saved player name, JSON
 * wrapping, the particle library and the spinner. Each test starts from Host.Start. Timed effects
 * are checked by sleeping and then running one Engine.Frame.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MenuTests {
	public MenuTests() => Host.Start();

	[Fact]
	public void SinglePlayerGoesOfflineToTheGameAndMultiplayerToTheLobby() {
		Host.Run("call Canvas SinglePlayer");
		Assert.True(GameManager.OfflineMode && PhotonNetwork.connected);
		Assert.NotNull(GameObject.Find("Boneyard"));
		Host.Start();
		Assert.False(PhotonNetwork.connected);
		Host.Run("call Canvas Multiplayer");
		Assert.False(GameManager.OfflineMode || PhotonNetwork.offlineMode);
		Assert.NotNull(GameObject.Find("LobbyManager"));
	}

	[Fact]
	public void VersionLabelShowsTheApplicationAndNetworkVersions() =>
		Assert.Contains("Version \"Version 1.0.0 (network 1.0)\"", Host.Run("show"));

	[Fact]
	public void MenuLayoutIsPortraitUnlessTheScreenIsWider() {
		// A square screen counts as portrait, and landscape needs the width to be greater than the
		// height.
		Host.Run("screen 700 700");
		Assert.True(GameObject.Find("Portrait") != null && GameObject.Find("Landscape") == null);
		Host.Run("screen 800 700");
		Assert.True(GameObject.Find("Portrait") == null && GameObject.Find("Landscape") != null);
	}

	[Fact]
	public void DialogFadesInUnderTheCanvasAndIsDestroyedAfterFadingOut() {
		var dialog = DialogWindow.Show("Title", "Message");
		Engine.Frame();
		var fader = dialog.GetComponent<CanvasGroupFader>();
		Assert.Equal(("Canvas", "Title", "Message"), (dialog.transform.parent.name, dialog.Title, dialog.Message));
		// One frame in, the fade has begun but not ended; after 200 ms the alpha is full.
		Assert.InRange(fader.Alpha, 0, 0.9f);
		Thread.Sleep(200);
		Engine.Frame();
		Assert.Equal(1, fader.Alpha);
		dialog.Close();
		Engine.Frame();
		// Closing fades out first, so the dialog outlives the next frame and is destroyed only
		// once the fade has run.
		Assert.False(dialog == null);
		Thread.Sleep(200);
		Engine.Frame();
		Assert.True(dialog == null);
	}

	[Fact]
	public void VolumeSliderSetsTheMixerInDecibelsAndIsRestored() {
		var mixer = Resources.Load<AudioMixer>("AudioMixer").exposedParameters;
		OptionsWindow.Show();
		Engine.Frame();
		Host.Run("slide MusicVolume 0");
		// A value of 0 gives the -80 dB floor, and 0.5 gives about -6.02 dB, which is
		// 20·log10(0.5).
		Assert.Equal(-80, mixer["MusicVolume"]);
		Host.Run("slide MusicVolume 0.5");
		Assert.Equal(-6.02, mixer["MusicVolume"], 2);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume", 1));
		mixer["MusicVolume"] = 0;
		// After the reset to 0, Load puts the saved 0.5 back into the mixer as -6.02 dB.
		VolumeOption.Load("MusicVolume");
		Assert.Equal(-6.02, mixer["MusicVolume"], 2);
		OptionsWindow.Show();
		Engine.Frame();
		Assert.Equal(2, Regex.Matches(Host.Run("show"), "MusicVolume 0.5").Count);
	}

	[Fact]
	public void PlayerNameIsSavedAsTypedAndKeptAfterARestart() {
		Host.Run("call Canvas Multiplayer");
		Host.Run("type NameInput Ann");
		Assert.Equal(("Ann", "Ann"), (PlayerPrefs.GetString("player-name"), PhotonNetwork.playerName));
		var prefs = Play.TempPrefs();
		// This child types Zed and quits at once, and the next child, on the same prefs file, must
		// open with Zed.
		using (new Child(prefs, "call Canvas Multiplayer", "type NameInput Zed")) { }
		using var again = new Child(prefs, "call Canvas Multiplayer", "show");
		Play.Until(() => again.Shows("NameInput \"Zed\""));
		File.Delete(prefs);
	}

	[Fact]
	public void JsonConverterRoundTripsThroughTheValueShape() {
		Assert.Equal("{\"value\":5}", JsonConverter.Serialise(5));
		Assert.Equal(new[] { 1, 2 }, JsonConverter.Deserialise<int[]>(JsonConverter.Serialise(new[] { 1, 2 })));
	}

	[Fact]
	public void ParticleLibraryIsLoadedOnceWithItsPlaceholder() {
		Assert.Same(ParticleLibrary.Instance, ParticleLibrary.Instance);
		Assert.NotNull(ParticleLibrary.Instance.DefaultConnectParticle);
	}

	[Fact]
	public void SpinnerTurnsClockwiseOnceASecond() {
		var spinner = new GameObject("Spinner").AddComponent<Spinner>().transform;
		Engine.Frame();
		var before = spinner.eulerAngles.z;
		Thread.Sleep(100);
		Engine.Frame();
		// The spinner makes one full turn a second, negative on z, so a frame turns it by -360
		// times deltaTime.
		Assert.Equal(-360 * Time.deltaTime, spinner.eulerAngles.z - before, 3);
	}
}
