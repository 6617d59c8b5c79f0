/*
 * Runs the shop screen. The arrow buttons and swipes slide a holder across pages -1 to 2, and
 * Start wires the buttons and shows page -1. The back button fades the screen out, then loads the
 * scene given in Menu.BackScene or the multiplayer loader.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class ShopController : MonoBehaviour {

    public MyButton ButtonLeft, ButtonRight;
    public Motion HolderMotion;
    public MyButton ButtonBack;
    /// <summary>
    /// Current page, from -1 to 2. Move(0) in Start leaves it at -1, which puts the holder at x =
    /// 3.3.
    /// </summary>
    private int page = -1;
    public FadeIn TitleFadeIn;

    private void Start() {

        ButtonLeft.Click += OnLeft;
        ButtonRight.Click += OnRight;
        ButtonBack.Click += OnBack;
        Move(0);
        Analytics.SendEvent("scene:open:shop");
	}

    private void OnSwipe(SwipeGesture gesture) {
        // A swipe to the left shows the next page, as the right button does.
        if (gesture.Direction == FingerGestures.SwipeDirection.Left) {
            Move(1);
        } else if (gesture.Direction == FingerGestures.SwipeDirection.Right) {
            Move(-1);
        }
    }

    private void OnTap(TapGesture gesture) {
        GameObject go = gesture.Selection;
        if (go != null && go.GetComponent<DiamondBox>() != null) {
            go.GetComponent<DiamondBox>().Click(null);
        }
    }

    private void OnLeft(GameObject Button) {
        Move(-1);
    }

    private void OnRight(GameObject Button) {
        Move(1);
    }

    private void OnBack(GameObject Button) {
        // Unsubscribing at once stops a second press from starting another fade and another scene
        // load.
        ButtonBack.Click -= OnBack;
        Debug.Log("OnBack");
        FadeIn f = HolderMotion.GetComponent<FadeIn>();
        f.Reverse(true);
        // The scene loads only after the holder's fade-out is done.
        f.Done += GoTo;
        TitleFadeIn.Reverse(true);
    }

    private void GoTo(bool reverse) {
		Debug.Log("GoTo");
        if (Menu.BackScene != "") {
            SceneManager.LoadScene(Menu.BackScene);
            // The back target is used once, then cleared.
            Menu.BackScene = "";
        } else {
            SceneManager.LoadScene("MultiplayerLoader");
        }
    }

    private void Move(int n) {
        // Moves past -1 or 2 are ignored. Otherwise the holder moves to x = page * -3.3, e.g. page
        // 2 goes to -6.6.
        if (page + n < -1 || page + n > 2)
            return;
        page += n;
        HolderMotion.MoveTo(new Vector3(page * -3.3f, 0, 0), 6f);
        UpdateButtons();
    }

    private void UpdateButtons() {
        // Alpha doubles as the enabled flag: an end page dims its button and removes its handler.
        // The alpha checks keep a handler from being added or removed twice.
        if (page == -1 && ButtonLeft.GetComponent<SpriteRenderer>().color.a == 1f) {
            SetAlpha(ButtonLeft.gameObject, 0.5f);
            ButtonLeft.Click -= OnLeft;
        } else if (ButtonLeft.GetComponent<SpriteRenderer>().color.a < 1f) {
            SetAlpha(ButtonLeft.gameObject, 1f);
            ButtonLeft.Click += OnLeft;
        }
        if (page == 2 && ButtonRight.GetComponent<SpriteRenderer>().color.a == 1f) {
            SetAlpha(ButtonRight.gameObject, 0.5f);
            ButtonRight.Click -= OnRight;
        } else if (ButtonRight.GetComponent<SpriteRenderer>().color.a < 1f) {
            SetAlpha(ButtonRight.gameObject, 1f);
            ButtonRight.Click += OnRight;
        }
    }

    private void SetAlpha(GameObject button, float a) {
        SpriteRenderer sr = button.GetComponent<SpriteRenderer>();
        Color c = sr.color;
        c.a = a;
        sr.color = c;
    }
}
