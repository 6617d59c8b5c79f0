/*
 * Drives keyboard or controller navigation over an array of MyButtons. Update reads the InputMine
 * navigation keys, moves the selection with wrap-around, and presses the selected button. Left and
 * right click ArrowLeft and ArrowRight when they are assigned. Input is ignored for one second of
 * real time after Awake, Add or Clear, and while a level is running unpaused. Other code rebuilds
 * the list with Clear and Add, and sets the selection with Select, optionally after a delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonController : MonoBehaviour
{
	public int SelectedIndex;
	public MyButton[] Buttons;


	public MyButton ArrowLeft;
	public MyButton ArrowRight;

	private float nextButtonEnable = 0;
	private float enableRate = 1f;
	/// <summary>
	/// Setting false starts a lockout of enableRate seconds. It uses realtimeSinceStartup, so it
	/// still runs out while the time scale is zero. Setting true clears it.
	/// </summary>
	private bool buttonsEnabled{ get{ return Time.realtimeSinceStartup > nextButtonEnable; } set{ if (!value) nextButtonEnable = Time.realtimeSinceStartup + enableRate; else nextButtonEnable = 0; } }

	void Awake(){
		buttonsEnabled = false;
	}

	void Start ()
	{
		if (Buttons == null || Buttons.Length == 0 || (Scene.level != null && !Scene.IsPaused ()))
			return;
		if (SelectedIndex != -1) {
			Select (SelectedIndex, 0.3f);
		}
	}

	private int ToSelect;

	void Update ()
	{
		if (!buttonsEnabled || Buttons == null || Buttons.Length == 0 || (Scene.level != null && !Scene.IsPaused ()))
			return;
		if (InputMine.IsNavigationDown ())
			SelectButton (1);
		if (InputMine.IsNavigationUp ())
			SelectButton (-1);
		if (InputMine.IsNavigationSelect ())
			PressButton ();
		if (InputMine.IsNavigationLeft ()) {
			if (ArrowLeft != null) {
				ArrowLeft.OnClick ();
			} else {
				SelectButton (-1);
			}
		}
		if (InputMine.IsNavigationRight ()) {
			if (ArrowRight != null) {
				ArrowRight.OnClick ();
			} else {
				SelectButton (1);
			}

		}
	}

	/// <summary>
	/// Steps the selection by n, wrapping at both ends. A null, invisible or click-less button is
	/// skipped by recursing in the same direction, with n = 0 turned into 1. StartN holds the first
	/// index tried, so a full cycle with no usable button stops without selecting anything.
	/// Example: with 3 buttons, index 2 and n = 1 gives 0.
	/// </summary>
	public void SelectButton (int n, int StartN = -1)
	{
		if (SelectedIndex != -1 && Buttons [SelectedIndex] != null) {
			Buttons [SelectedIndex].Deselect ();
		}
		SelectedIndex += n;
		SelectedIndex = (SelectedIndex < 0 ? Buttons.Length - 1 : SelectedIndex);
		SelectedIndex = (SelectedIndex > Buttons.Length - 1 ? 0 : SelectedIndex);
		if (StartN == SelectedIndex) {
			StartN = -1;
			Debug.Log ("Stop because of full cycle");
			return;
		}
		if (StartN == -1)
			StartN = SelectedIndex;
		if (Buttons [SelectedIndex] == null || !Buttons [SelectedIndex].GetComponent<Renderer> ().isVisible || !Buttons [SelectedIndex].HasClickEvent ()) {
			if (Buttons.Length > 1)
				SelectButton (n == 0 ? n + 1 : n, StartN);
		} else {
			Buttons [SelectedIndex].Select ();			
		}
	}

	/// <summary>
	/// Indexes at or past the end are ignored. With a delay, the index waits in ToSelect for
	/// SelectDelayed, and a later delayed call overwrites it.
	/// </summary>
	public void Select (int i, float delay = 0)
	{
		if (i >= Buttons.Length) {
			return;
		}
		if (SelectedIndex != -1 && Buttons [SelectedIndex] != null) {
			Buttons [SelectedIndex].Deselect ();
		}
		if (delay > 0) {
			ToSelect = i;
			Invoke ("SelectDelayed", delay);
			return;
		}
		SelectedIndex = i;
		SelectButton (0);
	}

	/// <summary>
	/// Returns the button's index, or -1 without selecting when it is not in the array.
	/// </summary>
	public int Select(MyButton Button, float delay = 0){
		int i = System.Array.IndexOf(Buttons, Button);
		if(i != -1){
			Select (i, delay);
		}
		return i;
	}

	private void SelectDelayed ()
	{
		SelectedIndex = ToSelect;
		SelectButton (0);
	}

	private void DeselectAll ()
	{
		if (Buttons != null) {
			foreach (MyButton Button in Buttons) {
				if (Button != null)
					Button.Deselect ();
			}
		}
	}

	public void PressButton ()
	{	
		if (SelectedIndex != -1 && Buttons [SelectedIndex] != null) {		
			Debug.Log ("Press button: " + SelectedIndex + " buttonname:" + Buttons [SelectedIndex].name);
			Buttons [SelectedIndex].OnClick ();
		}
	}

	/// <summary>
	/// With i = -1 the button is appended. Otherwise it is inserted at i and the later entries
	/// shift right through Temp, so [A,B,C] with X at 1 becomes [A,X,B,C]. SelectedIndex is bumped
	/// when the insert comes before it, so it keeps pointing at the same button.
	/// </summary>
	public void Add (MyButton Button, int i = -1, bool SelectAfterAdd = false, float Delay = 0)
	{
		if (buttonsEnabled) buttonsEnabled = false;
		System.Array.Resize (ref Buttons, Buttons.Length + 1);		
		int SelectButtonIndex;
		if (i == -1) {
			Buttons [Buttons.Length - 1] = Button;
			SelectButtonIndex = Buttons.Length - 1;
		} else {
			if (!SelectAfterAdd && i < SelectedIndex)
				SelectedIndex++;
		
			SelectButtonIndex = i;
			MyButton Temp = null;
			for (; i < Buttons.Length; i++) {
				if (i == SelectButtonIndex) {
					Temp = Buttons [i];
					Buttons [i] = Button;
				} else {
					MyButton Temp2 = Buttons [i];
					Buttons [i] = Temp;
					Temp = Temp2;
				}
			}
		}

		if (SelectAfterAdd)
			Select (SelectButtonIndex, Delay);
    }

	public void Clear ()
	{
		Debug.Log ("Clear!");
		buttonsEnabled = false;
		Buttons = new MyButton[0];
		// Resets to 0 rather than -1, so the next SelectButton indexes the array.
		SelectedIndex = 0;
	}


}
