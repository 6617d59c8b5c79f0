/*
 * A speech cloud fades in, then types a translated message and shows a next button; clicking that
 * button raises Done and hides it. Awake wires the button and deactivates the object, Show starts
 * the fade, and the fade's Done callback runs StartTyping.
 */
using UnityEngine;
using TMPro;


public class TextCloud : MonoBehaviour {
	
	public delegate void OnDoneEventHandler();

	public event OnDoneEventHandler Done;
	
	public virtual void OnDone() {
		Debug.Log("TextCloud OnDone");
		if (Done != null) Done.Invoke();
	}
	
	public TextCloud NextTextCloud;
	public FadeIn fade;
	public TextMeshPro Message;
	public MyButton ButtonNext;

	
	public string text;

	void Awake() {
		ButtonNext.Click += Next;
		gameObject.SetActive(false);
	}

	void Start () {
	}

	public void Show() {
		Debug.Log("TextCloud Show");
		// Message and button stay invisible until the fade finishes and StartTyping re-enables
		// their renderers.
		Message.GetComponent<Renderer>().enabled = false;
		ButtonNext.GetComponent<Renderer>().enabled = false;
		fade.ManualStart(0f, true, 1f);
		fade.Done += StartTyping;
		
	}

	void Next(GameObject Button) {
		Debug.Log("TextCloud Next");
		OnDone();
		ButtonNext.gameObject.SetActive(false);
	}

	void StartTyping(bool reverse) {

			Debug.Log("StartTyping");
			Message.GetComponent<Renderer>().enabled = true;
			ButtonNext.GetComponent<Renderer>().enabled = true;
			Scene.ButtonController.Add(ButtonNext, -1, true, 0.5f);
			Message.GetComponent<TypingText>().SetText( Scene.i18n.t(text, true) );

	}
	

	
}
