/*
 * Drag handle that follows the pointer, clamped to LimitX and LimitY either side of its first
 * recorded position. Each move is reported through Change as a 0 to 1 fraction of the horizontal
 * range, plus the x position.
 */
using System;
using UnityEngine;
public class Dragable : MonoBehaviour
{
	public delegate void EventHandler(float percentage, float position);

	/// <summary>
	/// A limit of -1 leaves that axis unclamped.
	/// </summary>
	public float LimitX = -1f;

	public float LimitY = -1f;

	/// <summary>
	/// 999 marks the start as not yet recorded; the first press or SetValue stores the current
	/// position.
	/// </summary>
	private float StartX = 999f;

	private float StartY = 999f;

	public event Dragable.EventHandler Change;

	public virtual void OnChange(float percentage, float position)
	{
		if (this.Change != null)
		{
			this.Change(percentage, position);
		}
	}

	private void OnMouseDown()
	{
		Debug.Log(this.StartX + " | " + this.StartY);
		if (this.StartX == 999f)
		{
			this.StartX = base.transform.position.x;
		}
		if (this.StartY == 999f)
		{
			this.StartY = base.transform.position.y;
		}
		Debug.Log(this.StartX + " | " + this.StartY);
	}

	private void OnMouseDrag()
	{
		Vector3 point = Camera.main.ScreenToWorldPoint(InputMine.mousePosition);
		if (this.LimitX != -1f && point.x < this.StartX - this.LimitX)
		{
			point.x = this.StartX - this.LimitX;
		}
		if (this.LimitX != -1f && point.x > this.StartX + this.LimitX)
		{
			point.x = this.StartX + this.LimitX;
		}
		if (this.LimitY != -1f && point.y < this.StartY - this.LimitY)
		{
			point.y = this.StartY - this.LimitY;
		}
		if (this.LimitY != -1f && point.y > this.StartY + this.LimitY)
		{
			point.y = this.StartY + this.LimitY;
		}
		base.transform.position = new Vector3(point.x, point.y, base.transform.position.z);
		// With LimitX 2, x at StartX - 2 gives (-4)/4 + 1 = 0 and x at StartX + 2 gives 0/4 + 1 =
		// 1.
		float percentage = (point.x - this.StartX - this.LimitX) / (this.LimitX * 2f) + 1f;
		this.OnChange(percentage, point.x);
	}

	public void SetValue(float percentage)
	{
		if (this.StartX == 999f)
		{
			this.StartX = base.transform.position.x;
		}
		if (this.StartY == 999f)
		{
			this.StartY = base.transform.position.y;
		}
		Vector3 position = base.transform.position;
		// Inverse of the drag mapping: percentage 0.5 puts the handle back at StartX.
		position.x = this.StartX - this.LimitX + this.LimitX * 2f * percentage;
		base.transform.position = position;
		this.OnChange(percentage, position.x);
	}
}
