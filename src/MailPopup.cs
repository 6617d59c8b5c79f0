/*
 * Fetches the current user's mail when the popup starts. On success it clears the unread count,
 * saves the user, and stacks one item per mail under the popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MailPopup : MonoBehaviour
{
    public GameObject Item;

    void Start()
    {
        NetworkAdapter.Instance.GetMail(UserManager.Instance.User.Id, OnGetMail, delegate(string error) { Debug.LogError("Error when getting mails"); });
    }

    public void OnGetMail(MailRequest mailRequest)
    {
        UserManager.Instance.User.UnreadMessages = 0;
        UserManager.Instance.SaveUser(false);

        int i = 0;
        foreach (MailItem mail in mailRequest.mails)
        {
            GameObject item = Instantiate(Item);
            item.transform.parent = this.transform;
            // Items go downward 3.357 units apart, starting at 4.529, so the third mail (i = 2)
            // sits at y = 4.529 - 6.714 = -2.185.
            item.transform.localPosition = new Vector3(0, 4.529f - i * 3.357f, 0.01f);
            item.GetComponent<MailPopupItem>().SetData(mail);
            i++;
        }
    }
}
