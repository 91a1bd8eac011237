using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A shop item: a tap hands the purchase window this item's price and texts, and the item is
/// granted when the window reports success.
/// </summary>
public class BuyDiamondButton : MonoBehaviour {
	public enum CurrencyType {
		Diamond,
		Coin,
	}

	// 名前はカテゴリ名+番号(Cat6: わんこ6番)
	public enum ItemType {
		Cat1, Cat2, Cat3, Cat4, Cat5, Cat6, Cat7,
		Bed1, Bed2, Bed3, Bed4,
		Bowl1, Bowl2, Bowl3, Bowl4,
		Pool1, Pool2, Pool3, Pool4,
		Ground1, Ground2, Ground3, Ground4,
		Toy1, Toy2, Toy3, Toy4,
		Food1, Food2, Food3, Food4,
		BackGround1, BackGround2, BackGround3, BackGround4,
		Fence1, Fence2, Fence3, Fence4,
		Hurdle1, Hurdle2, Hurdle3, Hurdle4,
		Max,
	}

	public BuyDiamondWindow window;
	public BuyDiamondWindow.Category category;
	public int itemId;
	public int itemNum = 1;
	public int price;
	public CurrencyType currency;
	public ItemType itemType = ItemType.Max;
	public string titleJp;
	public string titleEn;
	public string textJp;
	public string textEn;

	void OnClick() {
		window.itemPrise = price;
		window.currency = currency;
		window.titleJp = titleJp;
		window.titleEn = titleEn;
		window.textJp = textJp;
		window.textEn = textEn;
		CallMethod success = new CallMethod();
		success.target = gameObject;
		success.methodName = "BuySuccess";
		window.buySccessMethodList = new List<CallMethod> { success };
		window.Open();
	}

	void BuySuccess() {
		if (itemType == ItemType.Max) {
			BuyDiamondWindow.GetItem(category, itemId, itemNum);
			return;
		}
		string name = itemType.ToString();
		int digit = name.IndexOfAny("0123456789".ToCharArray());
		BuyDiamondWindow.Category itemCategory = (BuyDiamondWindow.Category)System.Enum.Parse(typeof(BuyDiamondWindow.Category), name.Substring(0, digit));
		BuyDiamondWindow.GetItem(itemCategory, int.Parse(name.Substring(digit)), itemNum);
	}
}
