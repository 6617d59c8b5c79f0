/*
 * Forwards clicks on the next and back buttons to parameterless Next and Back events that other
 * code subscribes to, and keeps a content GameObject that callers set and read. Start links the
 * button Click events to OnNext and OnBack, so neither event fires before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerPopup : MonoBehaviour
{

    public MyButton ButtonNext;
    public MyButton ButtonBack;

    private GameObject Content;

    public delegate void OnNextEventHandler();
    public event OnNextEventHandler Next;

    public virtual void OnNext(GameObject Button)
    {
        // Nothing is raised when no handler is subscribed, and the clicked button argument is not
        // passed on.
        if (Next != null)
        {
            Next();
        }
    }

    public delegate void OnBackEventHandler();
    public event OnBackEventHandler Back;

    public virtual void OnBack(GameObject Button)
    {
        if (Back != null)
        {
            Back();
        }
    }

    // Use this for initialization
    void Start()
    {
        ButtonNext.Click += OnNext;
        ButtonBack.Click += OnBack;
    }

    public void HideNextButton()
    {
        ButtonNext.gameObject.SetActive(false);
    }

    public void HideBackButton()
    {
        ButtonBack.gameObject.SetActive(false);
    }

    public GameObject GetContent()
    {
        return Content;
    }

    public void SetContent(GameObject Content)
    {
        this.Content = Content;
    }
}
