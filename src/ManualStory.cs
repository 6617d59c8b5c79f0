/*
 * Walks a chain of TextClouds: Start shows the first one, and each cloud's Done event advances to
 * NextTextCloud, handing control to the base Story when the chain ends.
 */
using UnityEngine;

public class ManualStory : Story
{
	public TextCloud Active;
	

	public override void OnNext(GameObject Button = null)
	{
		Debug.Log("Active.NextTextCloud: " + Active.NextTextCloud);
		if (Active.NextTextCloud != null)
		{
			Active = Active.NextTextCloud;
			Active.gameObject.SetActive(true);
			Active.Show();
			Active.Done += OnDone;

		}
		else
		{
			base.OnNext(Button);
		}
	}
	void Start()
	{
		Debug.Log("Start and set active");
		Active.gameObject.SetActive(true);
		Active.Show();
		Active.Done += OnDone;
	}

	void OnDone()
	{
		Debug.Log("ManualStory OnDone");
		OnNext(null);
	}
}
