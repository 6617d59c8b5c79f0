/*
 * Shows a price on a button by writing the amount as text and making exactly one currency icon
 * visible.
 */
using UnityEngine;
using TMPro;

public class ButtonCurrency : MonoBehaviour
{
    public TextMeshPro amount;
    public GameObject gold;
    public GameObject oil;

    public void SetAmount(BuildingModelInfo.Currency currency, int amount)
    {
        this.amount.text = amount.ToString();
        // Any currency other than Gold falls to the else branch and shows the oil icon.
        if (currency == BuildingModelInfo.Currency.Gold)
        {
            this.oil.SetActive(false);
            this.gold.SetActive(true);
        }
        else
        {
            this.oil.SetActive(true);
            this.gold.SetActive(false);
        }
    }
}
