/*
 * Plays the door's open or close clip on its AudioSource whenever its FadeIn starts, choosing by
 * the fade's reverse flag; Open and Close also drive the fade directly.
 */
using System;
using UnityEngine;

public class HangarDoor : MonoBehaviour
{
	public FadeIn Fade;
	public AudioClip OpenSound;
	public AudioClip CloseSound;

	// Use this for initialization
	void Start()
	{
		if (Fade == null)
			Fade = GetComponent<FadeIn>();

		if (Fade != null)
		{
			Fade.StartEvent += OnFadeStart;
		}
	}
	void OnFadeStart(bool reverse)
	{
		if (reverse)
		{
			PlayCloseSound();
		}
		else
		{
			PlayOpenSound();
		}
	}

	void Open()
	{
		PlayOpenSound();
		Fade.ManualStart(0, false, 1);
	}
	void Close()
	{
		PlayCloseSound();
		Fade.Reverse(false);
	}
	void PlayOpenSound()
	{
		// Without an AudioSource the door stays silent, because none is added here.
		if (GetComponent<AudioSource>() == null)
			return;
		GetComponent<AudioSource>().clip = OpenSound;
		GetComponent<AudioSource>().playOnAwake = false;
		GetComponent<AudioSource>().Play();
	}
	void PlayCloseSound()
	{
		if (GetComponent<AudioSource>() == null)
			return;
		GetComponent<AudioSource>().clip = CloseSound;
		GetComponent<AudioSource>().playOnAwake = false;
		GetComponent<AudioSource>().Play();
	}
}
