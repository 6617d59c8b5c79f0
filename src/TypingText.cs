/*
 * Types text into a TextMeshPro one character per Speed seconds of real time, then raises Done
 * once.
 */
using UnityEngine;
using TMPro;

public class TypingText : MonoBehaviour {

	private float Speed = 0.02f;

	public delegate void OnDoneEventHandler ();
	
	public event OnDoneEventHandler Done;
	
	public virtual void OnDone()
	{
		if (Done != null)
		{
			Done();
		}
	}

	private TextMeshPro Content;
	
	private string GoalText;
	
	private int CurrentCharIndex;

	private float StartTime;
	
	private bool IsRunning = false;

	// Use this for initialization
	void Start () {
		Content = GetComponent<TextMeshPro>();
	}
	
	public void SetText(string text)
	{
		SetText (text, Speed);
	}

	public void SetText(string text, float speed)
	{
		GoalText = text;
		Speed = speed;
		CurrentCharIndex = 0;
		StartTime = Time.realtimeSinceStartup;
		IsRunning = true;
	}

	// Update is called once per frame
	void Update () {
		// Comparing elapsed time divided by Speed with the index adds at most one character per
		// frame; with Speed 0.02, after 0.1 seconds at most five characters are shown.
		if (IsRunning && (Time.realtimeSinceStartup - StartTime) / Speed > CurrentCharIndex)
		{
			Type ();
		}
	}

	// Add chars until done
	void Type()
	{
		CurrentCharIndex++;
		// Done fires on the step after the last character, one frame after the full text appears.
		if (CurrentCharIndex <= GoalText.Length)
		{
			Content.text = GoalText.Substring(0, CurrentCharIndex);
		} else {
			OnDone();
			IsRunning = false;
		}
	}
}
