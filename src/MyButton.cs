/*
 * Sprite-based button that reacts to mouse clicks or a back key and runs one action: its Click
 * subscribers, else loading SceneName, else invoking methodToRun on scriptToRun. Start caches the
 * default sprites, text colour and scale, and adds a click AudioSource if none exists. OnClick
 * throttles presses across all buttons, plays the sound, and either acts at once or, for Scale
 * buttons, lets Update grow the button to 1.2 times its size and shrink it back before acting.
 * Hover, selection and disabling swap sprites and text colours.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MyButton : MonoBehaviour
{
    public delegate void EventHandler(GameObject button);

    public enum Actions
    {
        Default,
        Scale
    }

    public bool backButton;

    public Actions Action;
    public bool ForceHover; //When the buttons are in a menu

    Color normalColor;
    Sprite DefaultSprite;
    public Sprite HoverSprite;
    public Sprite DisabledSprite;

    Sprite IconSprite;
    public Sprite IconHoverSprite;

    bool Clicked;
    bool Disabled;
    public bool hideBackButton = true;

    float LastClick;
    public bool Hover = true;

    Vector3 OriginalScale;

    int ScaleDirection = -1;

    public string SceneName;
    public MonoBehaviour scriptToRun;
    public string methodToRun;
    string spriteName;
    string iconSpriteName;
    TMPro.TextMeshPro ProText;
    TextMesh LegacyText;
    SpriteRenderer Icon;
    public AudioClip Sound;
    public bool PlaySound = true;

    public Color hoverColor = new Color(00f/255, 111f/255, 184f/255);

    void SetText(string text)
    {
        // Falls back to TextMesh when Start found no TextMeshPro on the Text child.
        if (ProText != null)
            ProText.text = text;
        else
            LegacyText.text = text;
    }

    public event EventHandler Click;

    /// <summary>
    /// These are static, so the 0.3 s throttle is shared by every button: a press within 0.3 s of
    /// any accepted press is ignored.
    /// </summary>
    static float fireRate = 0.3f;
    static float nextFire = 0;

    public virtual void OnClick()
    {
        if (gameObject == null)
        {
            return;
        }

        if (Disabled)
        {
            return;
        }

        if (Time.realtimeSinceStartup > nextFire)
        {
            nextFire = Time.realtimeSinceStartup + fireRate;

            // This check comes after the throttle, so a button with nothing to do still uses up
            // the shared window.
            if (!HasClickEvent() && string.IsNullOrEmpty(SceneName) && scriptToRun == null && string.IsNullOrEmpty(methodToRun))
            {
                Debug.LogWarning("Has no click event or scenename");
                return;
            }

            // The sound plays only on a fresh press and at most once per 0.5 s of level time; it
            // relies on the AudioSource that Start ensures.
            if (PlaySound && Clicked == false && Scene.TimeSinceLevelStart - LastClick > 0.5f)
            {
                LastClick = Scene.TimeSinceLevelStart;
                GetComponent<AudioSource>().Play();
            }
            Clicked = true;
            // Scale buttons leave Do to the animation in Update, and Clicked stays set until that
            // animation finishes.
            if (Action == Actions.Default)
            {
                Do();
            }
        }
    }

    protected virtual void Start()
    {

        // Only a newly added AudioSource gets a clip here, so an existing source keeps its own
        // clip and Sound is not applied to it.
        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
            GetComponent<AudioSource>().clip = Sound != null ? Sound : Resources.Load<AudioClip>("Menu-button-press");
            GetComponent<AudioSource>().playOnAwake = false;
        }

        if (GetComponent<SpriteRenderer>() == null || GetComponent<SpriteRenderer>().sprite == null)
        {
            Debug.LogWarning("SpriteRenderer null for GameObject: " + gameObject.name);
        }
        else
        {
            DefaultSprite = GetComponent<SpriteRenderer>().sprite;
        }

        if (Hover && HoverSprite == null)
        {
            Debug.LogWarning("HoverSprite null for GameObject: " + gameObject.name);
        }


        if (Helper.FindInChild(transform, "Icon"))
        {
            Icon = Helper.FindInChild(transform, "Icon").GetComponent<SpriteRenderer>();
            if (Icon != null && Icon.sprite == null)
            {
                Debug.LogWarning("SpriteRenderer null for Icon of GameObject: " + gameObject.name);
            }
            else if (IconHoverSprite == null)
            {
                Debug.Log("IconHoverSprite null for GameObject: " +
                          gameObject.name);
            }
            else if (Icon != null)
            {
                IconSprite = Icon.sprite;
            }
        }

        if (Action == Actions.Scale)
        {
            // Captured for Scale buttons because the press animation measures against it and snaps
            // back to it.
            OriginalScale = transform.localScale;
        }

        if (Helper.FindInChild(transform, "Text"))
        {
            ProText = Helper.FindInChild(transform, "Text").GetComponent<TMPro.TextMeshPro>();

            if (ProText == null)
            {
                LegacyText = Helper.FindInChild(transform, "Text").GetComponent<TextMesh>();

                normalColor = LegacyText.color;
            }
            else
            {
                normalColor = ProText.color;
            }
        }
    }

    protected virtual void Update()
    {
        if (backButton && InputMine.IsBackPressed())
        {
            OnClick();
        }
		if (Clicked && Action == Actions.Scale)
		{
            Vector3 s = transform.localScale;
			// A ScaleDirection of -1 grows the scale and 1 shrinks it. At 60 fps, each frame
			// multiplies the scale by 1.05 while growing and by 0.95 while shrinking.
			s = s * (1f - ScaleDirection * (Time.deltaTime * 3));

			// Absolute x values let mirrored (negative) scales work. Reaching 120% turns the
			// animation around, and returning to the original size runs Do and resets to
			// OriginalScale.
			if (Mathf.Abs(s.x) >= Mathf.Abs(OriginalScale.x * 1.2f))
			{
				ScaleDirection = 1;
			}
			else if (Mathf.Abs(s.x) <= Mathf.Abs(OriginalScale.x))
			{
				Do();
				Clicked = false;
				s = OriginalScale;
				ScaleDirection = -1;

			}
			transform.localScale = s;
		}
		else
		{
			// Default-action buttons clear Clicked on the next frame, which lets the click sound
			// play again.
			Clicked = false;
		}
	}

    void Do()
    {
        // Click subscribers take precedence; SceneName and then the script method are used only
        // when none are attached.
        if (Click != null)
        {
            Click(gameObject);
        }
        else if (!string.IsNullOrEmpty(SceneName))
        {
            Debug.Log("Button loading scene: " + SceneName);
            SceneManager.LoadScene(SceneName);
        }
        else if (scriptToRun != null && !string.IsNullOrEmpty(methodToRun))
        {
            scriptToRun.Invoke(methodToRun, 0);
        }
        else
        {
            Debug.LogError("None were satified:" + scriptToRun + " method:" + methodToRun);
        }
    }

    void OnMouseUp()
    {
        OnClick();
    }

    void OnMouseEnter()
    {
        // Hover is skipped for touch controls and for buttons with nothing to do. The button
        // highlights itself only when a ButtonController exists and its Select returns -1.
        if (!ForceHover && (!Hover || Scene.Control == Scene.Controls.Touch || !HasClickEvent() && string.IsNullOrEmpty(SceneName)))
        {
            return;
        }
        if(Scene.ButtonController != null && Scene.ButtonController.Select(this)==-1)
			Select();
    }

    void OnMouseExit()
    {
        if (!ForceHover && (!Hover || Scene.Control == Scene.Controls.Touch))
        {
            return;
        }
        Deselect();
    }
    public void Select()
    {
        if (!ForceHover && (!Hover || Scene.Control == Scene.Controls.Touch))
        {
            return;
        }
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer != null && HoverSprite != null)
        {
            renderer.sprite = HoverSprite;
        }

        if (ProText != null)
        {
            ProText.color = hoverColor;

            ProText.gameObject.GetComponent<Renderer>().material.color = new Color(1, 1, 1);
        }

        if (LegacyText != null)
        {
            LegacyText.color = hoverColor;

            LegacyText.gameObject.GetComponent<Renderer>().material.color = new Color(1, 1, 1);
        }

        if (Icon != null && IconHoverSprite != null)
        {
            Icon.sprite = IconHoverSprite;
        }
    }
    public void Deselect()
    {
        if (!ForceHover && (!Hover || Scene.Control == Scene.Controls.Touch))
        {
            return;
        }
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        // Restores the sprite captured in Start; nothing changes if Start found no sprite.
        if (DefaultSprite != null)
        {
            renderer.sprite = DefaultSprite;
        }

        if (ProText != null)
        {
            ProText.color = normalColor;
            ProText.gameObject.GetComponent<Renderer>().material.color = new Color(1, 1, 1);
        }

        if (LegacyText != null)
        {
            LegacyText.color = normalColor;
            LegacyText.gameObject.GetComponent<Renderer>().material.color = new Color(1, 1, 1);
        }

        if (Icon != null && IconSprite != null)
        {
            Icon.sprite = IconSprite;
        }
    }

    public void Disable()
    {
        // Disabled blocks only OnClick; hover highlighting still applies.
        Disabled = true;
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (DisabledSprite != null)
        {
            renderer.sprite = DisabledSprite;
        }
    }
    public void Enable()
    {
        Disabled = false;
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (DefaultSprite != null)
        {
            renderer.sprite = DefaultSprite;
        }
    }
    public bool HasClickEvent()
    {
        // ForceHover counts as having a click event. SceneName is not considered here, so callers
        // check it separately.
        return ForceHover || Click != null || (scriptToRun != null && !string.IsNullOrEmpty(methodToRun));
    }
}
