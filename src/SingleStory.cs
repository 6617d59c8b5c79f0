/*
 * Shows a story as typed messages from a speaker. SetMessages fades in the text cloud, and when
 * the fade is done the first message is translated, typed out and removed, while the speaker
 * animates and talks. Each Next press types the following message until none remain, then the base
 * Story closes. Start pauses the level if one exists.
 */
using UnityEngine;
using TMPro;
using SimpleJSONOld;

public class SingleStory : Story {

	public GameObject Speaker;
	public MyButton ButtonNext;
	public FadeIn TextCloudFade;
	public TextMeshPro Message;

	
	// Use this for initialization
	void Start () {
		ButtonNext.Click += OnNext;
		SpeakerTrigger("Active");
		Message.GetComponent<Renderer>().enabled = false;
		// The text and Next button stay hidden until the cloud has faded in.
		ButtonNext.GetComponent<Renderer>().enabled = false;
		if (Scene.level != null) {
			Scene.level.OnPause(false, "Story");
		}
	}
	
	public void SetMessages(JSONArray Messages)
	{
		base.SetMessages(Messages);
		TextCloudFade.ManualStart(0, true, 1.0f);
		TextCloudFade.Done += StartTyping;
	}
	
	private void StartTyping(bool reverse)
	{
		Message.GetComponent<Renderer>().enabled = true;
		ButtonNext.GetComponent<Renderer>().enabled = true;
		TypingText typingText = Message.GetComponent<TypingText>();
		typingText.SetText(Scene.i18n.t(Messages[0].Value, true));
		// Removing the shown message keeps Messages[0] as the next one, so Count reaches zero
		// after the last.
		Messages.Remove(Messages[0]);
		if (Speaker != null)
		{
			SharkTalk talk = Speaker.GetComponent<SharkTalk>();
			if (talk != null)
			{
				talk.StartTalking();
			}
		}
		typingText.Done += OnDoneTyping;
	}
	
	public override void OnNext(GameObject Button)
	{
		if (Messages.Count != 0) {
			StartTyping(false);
		} else {
			base.OnNext(Button);
		}
	}
	
	private void OnDoneTyping()
	{
		SpeakerTrigger("Idle");
		if (Speaker != null)
		{
			SharkTalk talk = Speaker.GetComponent<SharkTalk>();
			if (talk != null)
			{
				talk.StopTalking();
			}
		}
	}
	
	private void SpeakerTrigger(string state)
	{
		if (Speaker != null)
		{
			Animator animator = Speaker.GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetTrigger(state);
			}
		}
	}
	
	public void AddButtonToScene(int i)
	{
		Scene.ButtonController.Add(ButtonNext, i, false, 0.0f);
		// The Next button is selected right away only under touch control.
		if (Scene.Control == Scene.Controls.Touch)
		{
			Scene.ButtonController.Select(i, 1f);
		}
	}
}
