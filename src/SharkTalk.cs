/*
 * Plays random clips back to back while talking; Update starts a new clip whenever the AudioSource
 * stops, and StopTalking lets the current clip finish.
 */
using UnityEngine;

public class SharkTalk : MonoBehaviour {

	public AudioClip[] Clips;

	private bool Talking;

	private int LastClipIndex;

	// Use this for initialization
	void Start () {
		GetComponent<AudioSource>().loop = false;
		GetComponent<AudioSource>().playOnAwake = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (Talking) {
			if(GetComponent<AudioSource>() != null && !GetComponent<AudioSource>().isPlaying)
			{
				PlayClip();
			}
		}
	}

	public void StartTalking()
	{
		Talking = true;
		PlayClip();
	}

	public void PlayClip()
	{
		int index = Random.Range(0, Clips.Length);
		// With more than one clip it rerolls by recursion until the index differs from the last;
		// since LastClipIndex starts at 0, the first clip played is never index 0.
		if (LastClipIndex == index && Clips.Length > 1) {
			PlayClip();
			return;
		}
		GetComponent<AudioSource>().clip = Clips[index];
		GetComponent<AudioSource>().Play();
		LastClipIndex = index;
	}

	public void StopTalking()
	{
		Talking = false;
	}
}
