/*
 * Shows the user's oil in Label as PreString + amount + AfterString. It rewrites the label on each
 * OilChange event, which Start subscribes to and OnDestroy unsubscribes from.
 */
using TMPro;
using UnityEngine;                                         
public class SetOilAsText : MonoBehaviour
{
    public TextMeshPro Label;
    public string PreString = "";
    public string AfterString = "";

    // Use this for initialization
    void Start()
    {
        // Reading User may start LoadUser. If User is still null, the label keeps its text and no
        // handler is attached.
        if (UserManager.Instance.User == null)
        {
            return;
        }
        Label.text = PreString + UserManager.Instance.User.Oil + AfterString;
        UserManager.Instance.User.OilChange += OnOilChange;
    }

    void OnOilChange(int NewValue)
    {
        if(Label != null)
        {
            Label.text = PreString + NewValue + AfterString;
        }
    }

    private void OnDestroy()
    {
        if(UserManager.Instance == null || UserManager.Instance.User == null)
        {
            return;
        }
        UserManager.Instance.User.OilChange -= OnOilChange;
    }
}
