/*
 * Writes the user's name into a TextMeshPro on this object, or a TextMesh if there is none. It
 * rewrites the name on each OnNameChange event, subscribed in Start and removed in OnDestroy.
 */
using TMPro;
using UnityEngine;

public class SetNameAsText : MonoBehaviour
{
    void SetText(string text)
    {
        // If neither component is present, the text is dropped without error.
        if (GetComponent<TextMeshPro>() != null)
        {
            GetComponent<TextMeshPro>().text = text;
        }
        else
        if (GetComponent<TextMesh>() != null)
        {
            GetComponent<TextMesh>().text = text;
        }
    }

    void Start()
    {
        SetText(UserManager.Instance.User.Name);
        UserManager.Instance.User.OnNameChange += OnNameChange;
    }

    void OnNameChange()
    {
        SetText(UserManager.Instance.User.Name);
    }

    private void OnDestroy()
    {
        if(UserManager.Instance == null || UserManager.Instance.User == null)
        {
            return;
        }
        UserManager.Instance.User.OnNameChange -= OnNameChange;
    }
}
