/*
 * Opens the hangar or options scenes and lets the user rename themselves through an immediate-mode
 * text field drawn over a world-space placeholder. The field's text lives in UserName: it is
 * seeded from the current user in Start, rewritten on every OnGUI pass, and sent to the server
 * when the change-name button is clicked. The local user's name only changes from the server's
 * reply.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class MenuPopup : MonoBehaviour
{
    public Transform InputChangeName;
    public GUIStyle CustomGuiStyle;
    public MyButton ButtonHangar;
    public MyButton ButtonChangeName;
    public MyButton ButtonOptions;
    private string CampId = "id";
    private string UserName = "name";

    void Start()
    {
        this.UserName = UserManager.Instance.User.Name;

        this.ButtonHangar.Click += delegate (GameObject button) {
            SceneManager.LoadScene("Hangar");
        };

        this.ButtonOptions.Click += delegate (GameObject button) {
            Menu.BackScene = "MultiplayerLoader";
            SceneManager.LoadScene("Options");
        };

        this.ButtonChangeName.Click += delegate (GameObject button) {
                NetworkAdapter.Instance.SendNameChange(UserManager.Instance.User.Id, UserName, OnChangeName,
                delegate (string Error)
                {
                    Debug.LogError("Error while updating username:" + Error);
                    return;
                });
        };

        // Font size and padding scale with screen height; at 1080 pixels the font is round(47.52)
        // = 48 and the margin round(11.88) = 12.
        CustomGuiStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.044f);
        int margin = Mathf.RoundToInt(Screen.height * 0.011f);
        CustomGuiStyle.contentOffset = new Vector3(margin, margin);
    }

    public void OnChangeName(ChangeNameRequest request)
    {
        Debug.Log("Name change to: " + request.newName);
        UserManager.Instance.User.Name = request.newName;
    }

    void OnGUI()
    {
        // GUI.TextField returns the edited string on each pass, so assigning it back is what keeps
        // the typed characters.
        this.UserName = this.SetInput(InputChangeName, this.UserName);
    }

    private string SetInput(Transform input, string value)
    {
        Bounds bounds = input.GetComponent<Renderer>().bounds;
        Vector3 size = bounds.size;
        // The placeholder renderer's world bounds give the left and top edges as one corner. That
        // corner and the one a full width and height further are then projected to screen space at
        // depth 10.
        float x = input.position.x - size.x / 2;
        float y = input.position.y + size.y / 2;
        float width = size.x;
        float height = size.y;

        Vector3 min = new Vector3(x, y, 10);
        Vector3 max = new Vector3(x + width, y + height, 10);
        min = Camera.main.WorldToScreenPoint(min);
        max = Camera.main.WorldToScreenPoint(max);
        GUI.SetNextControlName("NameTextField");
        // Screen y grows upward while GUI y grows downward, hence Screen.height - min.y; width and
        // height are each shrunk by 10 pixels.
        return GUI.TextField(new Rect(min.x, Screen.height - min.y, max.x - min.x - 10, max.y - min.y - 10), value, CustomGuiStyle);
    }
}
