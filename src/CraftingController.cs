/*
 * Fills the crafting labels with zero selected cards and the silver and gold counts from Config,
 * then switches the collection browser into crafting mode.
 */
using UnityEngine;

public class CraftingController : MonoBehaviour
{

    public UILabel selectedCardsLabel;
    public UILabel softCurrencyLabel;
    public UILabel hardCurrencyLabel;
    public CollectionBrowser collectionBrowser;

    private void Start()
    {
        this.selectedCardsLabel.text = "Selected Cards:0";
        this.softCurrencyLabel.text = "Silver Coins:" + Config.CRAFTING_SILVER_COUNT;
        this.hardCurrencyLabel.text = "Gold Coins:" + Config.CRAFTING_GOLD_COUNT;
        this.collectionBrowser.SwitchToCrafting();
    }

}
