/*
 * Hangar panel for upgrading one item Type of the selected plane. Start finds its child parts and
 * subscribes to button clicks, plane changes from the HangarController and the user's money
 * changes. A plane change loads that plane's properties and redraws the current and next item
 * level, the price and the buy button, which is enabled only when the user's money covers the
 * price. Buying checks money and ownership, then saves the user to the server and applies the
 * upgrade in the success callback.
 */
using UnityEngine;

public class UpgradeBox : MonoBehaviour {

	public Item.Types Type;
	public GameObject Coins;
	public GameObject Arrow;

    private SpriteRenderer CurrentLevel;
	private SpriteRenderer NextLevel;
	private TextMesh PriceLabel;
	private HangarController Hangar;
	private MyButton BuyButton;

	private Vector3 CurrentLevelStartPosition;

	private PlaneProperties PlaneProps;
	private PlaneType ActivePlaneType;
	private int Price;

	void Start () {
		// Parts are found by child name, and the hangar is found by the object name
		// HangarController.
		BuyButton = Helper.FindInChild (transform, "BuyButton").GetComponent<MyButton>();
			CurrentLevel = Helper.FindInChild (transform, "CurrentLevel").GetComponent<SpriteRenderer>();
		NextLevel = Helper.FindInChild (transform, "NextLevel").GetComponent<SpriteRenderer>();
		PriceLabel = Helper.FindInChild (transform, "Price").GetComponent<TextMesh>();
		Hangar = GameObject.Find ("HangarController").GetComponent<HangarController>();

		// Subscribe to events
		BuyButton.Click += OnBuy;
		Hangar.PlaneChange += OnPlaneChange;
		UserManager.Instance.User.MoneyChange += OnMoneyChange;
		// The start position is kept so DisplayItems can move CurrentLevel back after a maxed item
		// placed it elsewhere.
		CurrentLevelStartPosition = CurrentLevel.transform.localPosition;
	}

	void OnPlaneChange (PlaneType PlaneType)
	{
		PlaneProps = Resources.Load<PlaneProperties>("Planes/" + PlaneType.ToString());
		ActivePlaneType = PlaneType;
		DisplayItems (PlaneType);
	}

	void OnMoneyChange (int NewValue)
	{
		// A destroyed button compares as false in Unity, so a money change after it is gone does
		// nothing.
		if (!BuyButton)
			return;
		if (Price > NewValue) {
			BuyButton.Disable();
			BuyButton.Hover = false;
		} else {
			BuyButton.Enable();
			BuyButton.Deselect ();
			BuyButton.Hover = true;
		}
	}

	void DisplayItems (PlaneType PlaneType)
	{
		int currentLevel = UserManager.Instance.User.hangar.GetItemLevelOfPlane (PlaneType, Type);
		CurrentLevel.sprite = Resources.Load<Sprite>("Item-" + Type + "-" + currentLevel);
		// Level 3 is the top: the next-level sprite, arrow, price, coins and buy button are
		// hidden, and the current sprite is moved to local (0, 0, -0.1).
		if (currentLevel != 3) {
			NextLevel.sprite = Resources.Load<Sprite>("Item-" + Type + "-" + (currentLevel+1));
			BuyButton.gameObject.SetActive(true);
			PriceLabel.gameObject.SetActive(true);
			Coins.SetActive(true);
			NextLevel.gameObject.SetActive(true);
			Arrow.SetActive(true);
			CurrentLevel.transform.localPosition = CurrentLevelStartPosition;
		} else {
			BuyButton.gameObject.SetActive(false);
			PriceLabel.gameObject.SetActive(false);
			Coins.SetActive(false);
			NextLevel.gameObject.SetActive(false);
			Arrow.SetActive(false);
			CurrentLevel.transform.localPosition = new Vector3(0, 0, -0.1f);
		}

		// The price is computed from the plane's base price and the current level, and it is
		// checked even when the button is hidden.
		Price = MyPlane.GetPriceOfUpgrade (PlaneProps.Price, currentLevel);

		if (Price > UserManager.Instance.User.Money) {
			BuyButton.Disable();
			BuyButton.Hover = false;
		} else {
			BuyButton.Enable();
			BuyButton.Deselect ();
			BuyButton.Hover = true;
		}

		PriceLabel.text = Price.ToString ();
	}

	/// <summary>
	/// Static, so one flag covers every box: while a purchase waits on the server, clicks on any
	/// box are ignored, and each outcome clears it.
	/// </summary>
	static bool purchasing = false;
	void OnBuy (GameObject Button)
	{
		if (purchasing)
			return;

		purchasing = true;
		// Both refusal branches clear the flag right away because no request was sent.
		if (Price > UserManager.Instance.User.Money) {
			Scene.DisplayMessage(Scene.i18n.t("Not enough money", true));
			purchasing = false;
		} else if (!UserManager.Instance.User.hangar.IsBought(ActivePlaneType))
		{
			Scene.DisplayMessage(Scene.i18n.t("Airplane not yet bought", true));
			purchasing = false;
		} else {
			Hangar.PlayBuySound();
			UserManager.Instance.SaveUser(true,
				(UserRequest userRequest) =>
				{
					purchasing = false;
					// Money is taken and the level raised only after the save succeeds, then saved again.
					UserManager.Instance.User.Money -= Price;
					UserManager.Instance.User.hangar.LevelUpItemOfPlane (ActivePlaneType, Type);
					UserManager.Instance.SaveUser ();
					DisplayItems (ActivePlaneType);
					Scene.DisplayMessage(Scene.i18n.t("Successfully upgraded", true));
					Hangar.ShowPlane(ActivePlaneType);
					Analytics.SendEvent("airplane:upgrade:" + ActivePlaneType.ToString());
				},
				(string Error) =>
				{
					purchasing = false;
					Scene.DisplayMessage(Scene.i18n.t("Error making purchase", true));
				});
		}
	}
}
