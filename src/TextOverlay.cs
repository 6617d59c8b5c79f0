/*
 * Message overlay with a title, a text and one Continue button; Continue is ignored while a child
 * FadeIn runs, then dissolves the overlay, and the level resumes once it has faded away.
 */
using UnityEngine;
using TMPro;

public class TextOverlay : Overlay {

	public MyButton ButtonContinue;
	public TextMeshPro Title;
	public TextMeshPro Text;

	protected override void Start()
	{
		Scene.ButtonController.Clear();
		Scene.ButtonController.Add(ButtonContinue, -1, false, 0f);
		Scene.ButtonController.Select(0, 0.5f);
		ButtonContinue.Click += OnContinue;
		base.Start();
	}
	
	private void OnContinue(GameObject Button)
	{
		if (GetComponentInChildren<FadeIn> (true) != null && !GetComponentInChildren<FadeIn> (true).IsDone) {
			return;
		}
		ButtonContinue.Click -= OnContinue;
		Dissolve (null);
	}

	protected override void OnFadedAway ()
	{
		base.OnFadedAway ();
		Scene.level.OnResume (true);
	}

	public void SetTitle (string title)
	{
		Title.text = title;
	}

	public void SetText (string text)
	{
		Text.text = text;
	}
}
