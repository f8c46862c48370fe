/*
 * Backs an in-match item button: a click uses an owned item and lowers its stack, or buys one with
 * coins when the stack is empty. The item record is looked up by itemType in CharacterManager's
 * player data on every call, and the remaining count is written back to SaveAndLoad's inventory
 * and saved.
 */
using System.Collections;
using System.Collections.Generic;
using DefendersOfShrine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemFeatures : MonoBehaviour, IPointerClickHandler
{

	public ItemType itemType;
	internal int itemNumber;
	private Text itemNumberText;
	private Vector2 localScale;
	// Use this for initialization
	void Start () {
		localScale = transform.localScale;
		itemNumberText = transform.GetChild(0).GetComponent<Text>();
	}

	public void OnPointerClick(PointerEventData eventData)
	{

		// Nothing happens if the player data holds no item of this type.
		if (GetItem() != null)
		{
			if (itemNumber != 0 )  //use item in game
			{
				UseItem();
				DecreaseItemNumber();
				return;
			}

			//buy item in game
			BuyItemInGame(GetItem());
		}
			
	}

	public Item GetItem()
	{
		// A linear search that returns the first item whose type matches, or null if there is
		// none.
		for (int i = 0; i < CharacterManager.instance.playerData.item.Count; i++)
		{
			if (CharacterManager.instance.playerData.item[i].itemType == itemType)
			{
				return CharacterManager.instance.playerData.item[i];
			}
		}

		return null;

	}

	public void BuyItemInGame(Item item)
	{
		int CoinWithSaleCoin = SaveAndLoad.instance.coinsCount + CoinUI.instance.coinCounter;
		int CoinWithoutSaleCoin = SaveAndLoad.instance.coinsCount;
		// The in-match price is price + 5. With a price of 20 the cost is 25, so 30 saved coins
		// pay all of it from savings.
		if (item.price + 5 <= CoinWithoutSaleCoin)
		{
			SaveAndLoad.instance.CheckingTheDecreaseCoins(item.price + 5);
			UseItem();
		}
		else if (item.price + 5 <= CoinWithSaleCoin && item.price + 5 >= CoinWithoutSaleCoin)
		{
			UseItem();
			SaveAndLoad.instance.CheckingTheDecreaseCoins(CoinWithoutSaleCoin);
			CoinUI.instance.DecreaseCoinCount(((item.price+5) - CoinWithoutSaleCoin));
			UIManager.instance.TextCome("نشان کافی ندارید , از نشان هایی که داخل بازی گرفتیداستفاده شد".faConvert(), Color.red,10);
		}
		else
		{
			UIManager.instance.TextCome(" نشان کافی ندارید با خرید بسته 800 نشان دریافت کنید ".faConvert(), Color.red, 10);
			PSBG.instance.PProductInGamePurchased(0);
			
		}
		
	}

	void UseItem()
	{

		switch (itemType)
		{

			case ItemType.Magazine:
				GameController.playerClass.RequestMagzineCharge(2);
				break;
			case ItemType.Health:
				GameController.playerClass.RequestHealthCharge();
				break;
			case ItemType.FullMagazine:
				GameController.playerClass.RequestMagzineCharge(1);
				break;
			case ItemType.Magnet:
				UIManager.instance.StartCoroutine(UIManager.instance.MagnetUse());
				break;
			case ItemType.Armor:
				UIManager.instance.StartCoroutine(UIManager.instance.ArmorUse());
				break;
			case ItemType.Grenade:
				GameController.playerClass.PlayGrenadeItemFeature();
				break;



		}
	}

	public void DecreaseItemNumber()
	{
		//use Stack item
		itemNumber--;
		GetItem().itemNumber = itemNumber;
		SaveAndLoad.instance.availableInventory.myItem[GetItem().index] = itemNumber;
		SaveAndLoad.instance.SaveAvailableInventoryData(SaveAndLoad.instance.availableInventory);
		// At zero, child 1 is shown and the label switches from a count to the price + 5 text.
		if (itemNumber == 0)
		{
			transform.GetChild(1).gameObject.SetActive(true);
			itemNumberText.text = " تا ".faConvert() + (GetItem().price + 5) + " با ".faConvert();

		}
		else
		{
			itemNumberText.text = itemNumber.ToString();
		}

		
	}

	public void ItemBuyButton()
	{
		BuyItemInGame(GetItem());
	}

	public void PunchScale()
	{
		// Punches the scale, then tweens it back to the scale saved in Start.
		transform.DOPunchScale(new Vector3(.2f, .2f, 0), 1f, 4, 3f).OnComplete(() => transform.DOScale(localScale, .2f));
	}
}
