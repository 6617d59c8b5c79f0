/*
 * Yes/no dialog. Start wires both buttons, and taps are ignored while a child FadeIn is still
 * running. The first accepted tap unhooks both buttons, dissolves the overlay and raises Result,
 * true for OK and false for Cancel.
 */
using TMPro;
using UnityEngine;
public class ConfirmOverlay : Overlay
{
	public delegate void OnResultEventHandler(bool positive);

	public MyButton ButtonOk;

	public MyButton ButtonCancel;

	public TextMeshPro Title;

	public TextMeshPro Text;

	public event ConfirmOverlay.OnResultEventHandler Result;

	/// <summary>
	/// Raises Result only when something has subscribed; with no listener the choice goes nowhere.
	/// </summary>
	public virtual void OnResult(bool positive)
	{
		if (Result != null)
		{
			Result(positive);
		}
	}

	protected override void Start()
	{
		this.ButtonOk.Click += this.OnOk;
		this.ButtonCancel.Click += this.OnCancel;
		base.Start();
	}

	private void OnOk(GameObject Button)
	{
		if (base.GetComponentInChildren<FadeIn>(true) != null && !base.GetComponentInChildren<FadeIn>(true).IsDone)
		{
			return;
		}
		// Both handlers are unhooked before dissolving so a second tap cannot raise Result again.
		this.ButtonOk.Click -= this.OnOk;
		this.ButtonCancel.Click -= this.OnCancel;
		this.Dissolve(null);
		this.OnResult(true);
	}

	private void OnCancel(GameObject Button)
	{
		if (base.GetComponentInChildren<FadeIn>(true) != null && !base.GetComponentInChildren<FadeIn>(true).IsDone)
		{
			return;
		}
		this.ButtonOk.Click -= this.OnOk;
		this.ButtonCancel.Click -= this.OnCancel;
		this.Dissolve(null);
		this.OnResult(false);
	}

	protected override void OnFadedAway()
	{
		base.OnFadedAway();
	}

	public void SetTitle(string title)
	{
		this.Title.text = title;
	}

	public void SetText(string text)
	{
		this.Text.text = text;
	}
}
