/*
 * Base for story popups: holds the messages, and OnNext destroys the popup, resumes any level and
 * raises Next.
 */
using UnityEngine;
using SimpleJSONOld;

public class Story : MonoBehaviour {

	public delegate void OnNextEventHandler ();

	protected JSONArray Messages;

	public event OnNextEventHandler Next;

	public virtual void OnNext(GameObject Button)
	{
		Destroy (gameObject);
		if (Scene.level != null) {
			Scene.level.OnResume(false);
		}
		if (Next != null)
		{
			Next();
		}
	}

	public virtual void SetMessages(JSONArray Messages)
	{
		this.Messages = Messages;
	}
}
