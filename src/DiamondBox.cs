/*
 * Shop tile for a diamond pack: it shows the store's price text and starts the purchase on click,
 * ignoring clicks for one second until EnableButton clears waitNextClick.
 */
using System;
using UnityEngine;
public class DiamondBox : MonoBehaviour
{
	public int AmountOfDiamonts;

	public float Price;

	public TextMesh AmountText;

	public TextMesh PriceText;

	public string purchasableId = "";

	public Motion motion;

	private bool waitNextClick;

	private void Start()
	{
		GetComponent<MyButton>().Click += Click;
		// The inspector Price is passed as text along with the purchasable id.
		this.PriceText.text = PurchaseManager.GetPrice(this.purchasableId, this.Price.ToString());
	}

	public void EnableButton()
	{
		this.waitNextClick = false;
	}

	public void Click(GameObject button = null)
	{
		if (this.waitNextClick)
		{
			return;
		}
		this.waitNextClick = true;
		base.Invoke("EnableButton", 1f);
		this.motion.ScaleBounce(1.2f);
		Debug.Log("User pay " + this.PriceText.text + " for " + this.AmountOfDiamonts + " diamonds");
		PurchaseManager.Purchase(this.purchasableId);
	}
}
