/*
 * Unity component for a clickable resource marker: a mouse press on its collider raises the Click
 * event, and ShowDefault or ShowFull chooses which of the children named Icon and Full is active.
 */
using UnityEngine;
public class ResourceMarker: MonoBehaviour
{

	
	

	public delegate void OnClickEventHandler();
	public event OnClickEventHandler Click;

	public virtual void OnClick()
	{
		if (Click != null)
		{
			Click();
		}
	}

	void OnMouseDown()
	{
		OnClick();
	}

	public void ShowDefault()
    {
        Helper.FindInChild(transform, "Icon").gameObject.SetActive(true);
        Helper.FindInChild(transform, "Full").gameObject.SetActive(false);
    }

	public void ShowFull()
    {
        Helper.FindInChild(transform, "Icon").gameObject.SetActive(false);
        Helper.FindInChild(transform, "Full").gameObject.SetActive(true);
    }
}
