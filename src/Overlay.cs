using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the overlays that OverlayController spawns from the "Overlay-" prefabs. The FadeIn
/// children fade the overlay in by themselves once started; Dissolve fades them out again, then
/// runs its callback, or OnFadedAway when there is none.
/// </summary>
public class Overlay : MonoBehaviour {

	// Set on the prefab; WinLoseOverlay serves both results and loads its art by it.
	public enum Types {Win, Lose};
	public Types Type;

	public delegate void OnDoneEventHandler();
	public event OnDoneEventHandler Done;

	private Action AfterDissolve;
	private int Fading;

	protected virtual void Start() {
	}

	/// <summary>
	/// Called before the first frame, so every FadeIn starts already in place.
	/// </summary>
	public void SkipFadeIn() {
		foreach (FadeIn fade in GetComponentsInChildren<FadeIn>(true)) {
			fade.Skip();
		}
	}

	/// <summary>
	/// The callback takes over from OnFadedAway, so it must report done and remove the overlay
	/// itself, as OnLose does.
	/// </summary>
	protected void Dissolve(Action callback) {
		AfterDissolve = callback;
		FadeIn[] fades = GetComponentsInChildren<FadeIn>();
		Fading = fades.Length;
		foreach (FadeIn fade in fades) {
			fade.Done += OnFadeOut;
			fade.Reverse(true);
		}
		if (Fading == 0) {
			FadedAway();
		}
	}

	private void OnFadeOut(bool reverse) {
		if (reverse && --Fading == 0) {
			FadedAway();
		}
	}

	private void FadedAway() {
		foreach (FadeIn fade in GetComponentsInChildren<FadeIn>()) {
			fade.Done -= OnFadeOut;
		}
		if (AfterDissolve != null) {
			AfterDissolve();
		} else {
			OnFadedAway();
		}
	}

	protected virtual void OnFadedAway() {
		OnDone();
		Destroy(gameObject);
	}

	public virtual void OnDone() {
		if (Done != null) {
			Done();
		}
	}

	/// <summary>
	/// Giving up: the level resumes from this overlay's pause only to be lost, which shows the lose
	/// overlay.
	/// </summary>
	protected void OnLose() {
		Scene.level.OnResume(true);
		Scene.level.Lose();
		OnDone();
		Destroy(gameObject);
	}

	/// <summary>
	/// The pause overlay's resume button: the level goes on from its pause and the overlay goes.
	/// </summary>
	protected void Resume() {
		Scene.level.OnResume(true);
		OnDone();
		Destroy(gameObject);
	}

	/// <summary>
	/// Opens the shop; its back button returns to this level where it stopped, as the hangar does.
	/// </summary>
	protected void BuyDiamonds() {
		Level.NextLevel = new LevelState(Level.ParseMapType(Application.loadedLevelName), Scene.level.LevelNumber, Scene.level.GetCurrentWave(), Scene.level.Score);
		Scene.level.OnResume(true);
		Menu.BackScene = Application.loadedLevelName;
		SceneManager.LoadScene("Shop");
	}
}
