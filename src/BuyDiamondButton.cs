/*
 * A shop button for the shared purchase window. When tapped, it copies its price, currency, texts
 * and direct flag into that window, registers itself for the window's success message and opens
 * it. Only the most recently tapped button stays registered. On BuySuccess the button works out
 * the item's category and number, grants the item through BuyDiamondWindow.GetItem, and reports
 * the counts and balances before and after.
 */
using UnityEngine;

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
	/// <summary>
	/// Max means no item type, so category and itemId are used as set.
	/// </summary>
	public ItemType itemType = ItemType.Max;
	public string titleJp;
	public string titleEn;
	public string textJp;
	public string textEn;
	public bool directFlag;						// ダイヤが足りなければ課金へ

	void OnClick() {
		window.itemPrise = price;
		window.currency = currency;
		window.titleJp = titleJp;
		window.titleEn = titleEn;
		window.textJp = textJp;
		window.textEn = textEn;
		window.directFlag = directFlag;
		CallMethod success = new CallMethod();
		success.target = gameObject;
		success.methodName = "BuySuccess";
		// 前に押されたボタンの分だけ入れ替える
		window.buySccessMethodList.RemoveAll(m => m.methodName == success.methodName && m.target.GetComponent<BuyDiamondButton>() != null);
		window.buySccessMethodList.Add(success);
		window.Open();
	}

	void BuySuccess() {
		BuyDiamondWindow.Category itemCategory = category;
		int id = itemId;
		// The type name is split at its first digit: Bowl3 gives category name Bowl and id 3, and
		// BackGround2 gives BackGround and 2.
		if (itemType != ItemType.Max) {
			string name = itemType.ToString();
			int digit = name.IndexOfAny("0123456789".ToCharArray());
			itemCategory = (BuyDiamondWindow.Category)System.Enum.Parse(typeof(BuyDiamondWindow.Category), name.Substring(0, digit));
			id = int.Parse(name.Substring(digit));
		}
		// 支払い後の残高
		int balance = currency == CurrencyType.Diamond ? SaveData.instance.data.diamondPoint : SaveData.instance.data.coinNum;
		int stage = WorldManager.GetStageNumber();
		// after is the count once the item is granted, so after minus itemNum is the count before;
		// a result of 0 is reported as 0 for both.
		int after = BuyDiamondWindow.GetItem(itemCategory, id, itemNum);
		// balance is taken as the amount left after paying, so price is added back to give the
		// amount before.
		BuyDiamondWindow.SendUserItemsData((int)itemCategory, id, stage, itemNum, after == 0 ? 0 : after - itemNum, after, price, balance + price, balance);
	}
}
