/*
 * Shows one text message at a time. Spawn replaces any current message, fades the new one in, and
 * schedules Reverse after 2.5 seconds. Reverse either moves the message out or fades it back, then
 * destroys it when that finishes. Instance finds the scene's controller on first use and caches
 * it.
 */
using UnityEngine;
using TMPro;
public class MessageController : MonoBehaviour {	
	private static MessageController _Instance;

	public static MessageController Instance {
		get {
			if (_Instance == null) {
				_Instance = FindObjectOfType<MessageController>();
			}
			return _Instance;
		}
	}
	
	public bool MotionOut = false;
	public Vector3 MotionOutMove;
	
	public Vector3 FadeInStartPosition = new Vector3 (0, -1, 0);
	
	public GameObject MessageHolder;
	private GameObject ActiveMessageHolder;
	private TextMesh Message;
	
	public void Spawn (string text)
	{
		if (ActiveMessageHolder) {
			Destroy (ActiveMessageHolder);
			// Cancelling the pending Reverse stops the old timer from hiding the new message
			// early.
			CancelInvoke ("Reverse");
		}
		
		ActiveMessageHolder = Instantiate (MessageHolder);
		ActiveMessageHolder.transform.parent = transform;
		ActiveMessageHolder.transform.localScale = Vector3.one;
		Helper.FindInChild(ActiveMessageHolder.transform,"Message").GetComponent<TextMeshPro> ().text = text;
		FadeIn fade = ActiveMessageHolder.gameObject.AddComponent<FadeIn> ();
		fade.StartPosition = FadeInStartPosition;
		fade.Speed = 4;
		
		ActiveMessageHolder.transform.localPosition = Vector3.zero;
		
		Invoke ("Reverse", 2.5f);
	}
	
	private void Reverse ()
	{
		if (ActiveMessageHolder == null) {
			return;
		}
		
		
		if (MotionOut) {
			Motion m = ActiveMessageHolder.AddComponent<Motion> ();
			m.Type = Motion.Types.Move;
			m.Move (MotionOutMove, 4f);
				
			m.Done += OnFadeDone;
		} else {
			FadeIn f = ActiveMessageHolder.GetComponent<FadeIn> ();
			f.Reverse (false);
			f.Done += OnFadeDone;
		}
	}
	
	/// <summary>
	/// The parameterless overload matches Motion.Done and the bool overload matches FadeIn.Done, so
	/// each handler fits its event's signature.
	/// </summary>
	private void OnFadeDone()
	{
		Destroy(ActiveMessageHolder);
	}
	
	private void OnFadeDone(bool reverse)
	{
		Destroy(ActiveMessageHolder);
	}

	
}
