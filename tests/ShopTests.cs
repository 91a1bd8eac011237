/*
 * Tests the diamond shop. A BuyDiamondButton opens a shared BuyDiamondWindow, Yes pays and grants
 * the item, and static BuyDiamondWindow helpers grant items and map categories to tab sprites,
 * labels and icons. Shop rebuilds the scene, so the fields always refer to the latest Shop call.
 * Buy sets balances, taps the button and then Yes, running a frame after each. The Target
 * component records the messages the shop sends, in order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BuyDiamondWindow;
using C = BuyDiamondWindow.Category;

public class ShopTests {
	/// <summary>
	/// Records Got, Paid and Closed messages in order. Closed also records the hammer count at that
	/// moment, which shows whether the item was granted before the close callbacks ran.
	/// </summary>
	public class Target : MonoBehaviour {
		public List<string> got = new List<string>();
		void Got(string s) { got.Add(s); }
		void Paid() { got.Add("paid"); }
		void Closed() { got.Add("closed, hammers " + D.hammerPoint); }
	}

	static SaveData.Data D { get { return SaveData.instance.data; } }

	BuyDiamondWindow win;
	BuyDiamondButton button;
	UILabel[] labels;
	GameObject share;
	Target shop;

	// A hidden window (labels, share, Yes: the BuyDiamondWindow), plus and coin buttons, and a
	// button selling three hammers for 10 diamonds.
	void Shop(bool japanese) {
		TestScene.Start();
		TestScene.Language(japanese, japanese);
		GameObject w = TestScene.Add<MessageWindow>().gameObject;
		// The four labels are assigned below as title, text, text2 and diamondText, in that order.
		labels = Enumerable.Range(0, 4).Select(i => TestScene.Add<UILabel>(null, w)).ToArray();
		share = TestScene.Add<UISprite>(null, w).gameObject;
		shop = TestScene.Add<Target>();
		win = TestScene.Add<BuyDiamondWindow>(b => {
			b.title = labels[0]; b.text = labels[1]; b.text2 = labels[2]; b.diamondText = labels[3];
			b.window = w.GetComponent<MessageWindow>(); b.faceBookButton = share; b.yesButton = b.gameObject;
			// The window starts at x 120. After it opens it sits at x 0 with y unchanged.
			b.transform.localPosition = new Vector3(120, -80, 0);
			// These buttons report "diamond" or "coin" to the target. They are pressed when a
			// purchase is short of that currency.
			b.plusButton = Sends("diamond"); b.coinButton = Sends("coin");
			b.buySccessMethodList = new List<CallMethod> { new CallMethod { target = shop.gameObject, methodName = "Paid" } };
			b.buyCloseMethodList = new List<CallMethod> { new CallMethod { target = shop.gameObject, methodName = "Closed" } };
		}, w);
		button = TestScene.Add<BuyDiamondButton>(b => {
			b.window = win; b.category = C.Hammer; b.itemNum = 3; b.price = 10;
			b.titleJp = "ハンマー"; b.titleEn = "Hammer"; b.textJp = "ハンマー\n3個"; b.textEn = "Three\nhammers";
		});
	}

	GameObject Sends(string s) {
		return TestScene.Add<TouchMessage>(t => t.sendObjects.Add(new TouchMessage.SendObject { sendObject = shop.gameObject, methodName = "Got", stringParam = s })).gameObject;
	}

	// Taps the shop button, then Yes.
	void Buy(int diamonds, int coins, bool direct = false) {
		D.diamondPoint = diamonds;
		D.coinNum = coins;
		button.directFlag = direct;
		// The window's own GameObject is its Yes button, so the second OnClick below confirms the
		// purchase.
		button.SendMessage("OnClick");
		Engine.Frame();
		win.SendMessage("OnClick");
		Engine.Frame();
	}

	[Fact]
	public void TapOpensWindowInLanguage() {
		Shop(false);
		button.SendMessage("OnClick");
		Engine.Frame();
		Assert.True(win.window.openFlag && win.gameObject.activeInHierarchy && !share.activeSelf);
		// Line breaks in the item text are dropped, so "Three\nhammers" becomes "Threehammers".
		Assert.Equal(new[] { "Hammer", "Threehammers", "Do you want to use this?", "x10" }, labels.Select(l => l.text));
		Assert.Equal(new Vector3(0, -80, 0), win.transform.localPosition);

		Shop(true);
		button.SendMessage("OnClick");
		Engine.Frame();
		Assert.Equal(new[] { "ハンマー", "ハンマー3個", "ダイヤと交換しますか？", "x10" }, labels.Select(l => l.text));
	}

	[Fact]
	public void YesPaysGrantsClosesAndReports() {
		Shop(false);
		Server.GameServer server = TestScene.Server();
		// 12 diamonds minus a price of 10 leaves 2, and the three hammers are granted.
		Buy(12, 0);
		Assert.Equal(new[] { 2, 3 }, new[] { D.diamondPoint, D.hammerPoint });
		Assert.True(!win.window.openFlag && MainManager.instance.se[(int)MainManager.SoundType.BuyItem].isPlaying);

		// A second button, in coins: the window's own success target stays, the first button's goes.
		button = TestScene.Add<BuyDiamondButton>(b => { b.window = win; b.category = C.Bomb; b.itemNum = 2; b.price = 100; b.currency = BuyDiamondButton.CurrencyType.Coin; });
		D.bombPoint = 5;
		// Paid in coins: 150 - 100 leaves 50, bombs go from 5 to 7, and hammers stay at 3.
		Buy(0, 150);
		Assert.Equal(new[] { 50, 7, 3 }, new[] { D.coinNum, D.bombPoint, D.hammerPoint });
		Assert.Equal("paid,closed, hammers 3,paid,closed, hammers 3", string.Join(",", shop.got));
		TestScene.Until(() => server.Received.Count == 2);
		server.Stop();
		// Order sorts the two requests, because they can arrive in either order. Reading the
		// values against the keys below for the bomb row gives coin_usage 100, coin_before 150,
		// coin_after 50, user_state01 2 (the count bought), user_state02 5 (bombs before) and
		// user_state03 7 (bombs after).
		Assert.Equal(new[] { "D 11 0 1 10 12 2 3 0 3 1", "D 15 0 1 100 150 50 2 5 7 1" }, server.Received.Select(r => string.Join(" ", r.Form.Values).Replace(Global.deviceId, "D")).Order());
		Assert.Equal("device_id item_category item_id coin_type coin_usage coin_before coin_after user_state01 user_state02 user_state03 app_ver", string.Join(" ", server.Received[0].Form.Keys));
	}

	[Fact]
	public void ShortOfMoneyTakesNothing() {
		Shop(false);
		// 5 diamonds is short of 10. Then, in coins, 5 is short of 10, in both normal and direct
		// mode. Each shortfall presses the matching plus or coin button and takes nothing.
		Buy(5, 200);
		button.currency = BuyDiamondButton.CurrencyType.Coin;
		Buy(200, 5);
		Buy(200, 5, true);
		Assert.Equal(new[] { "diamond", "coin", "coin" }, shop.got);
		Assert.Equal(new[] { 200, 5, 0 }, new[] { D.diamondPoint, D.coinNum, D.hammerPoint });

		// Direct mode: a dog sold for money goes to billing when diamonds are short, which answers
		// unpaid; with enough it is paid in diamonds.
		win.gameObject.AddComponent<Cross.Android.BillingControllerCustom>();
		Cross.Android.BillingControllerCustom.asked.Clear();
		button.currency = BuyDiamondButton.CurrencyType.Diamond;
		button.itemType = BuyDiamondButton.ItemType.Cat6;
		Buy(5, 0, true);
		// No new Got entry: with billing present, the shortfall goes to billing instead of the
		// coin or plus button.
		Assert.True(shop.got.Count == 3 && Cross.Android.BillingControllerCustom.asked.Count > 0);
		Assert.Equal(new[] { 5, 0, 0 }, new[] { D.diamondPoint, D.hammerPoint, SaveData.instance.userCatList.Count });
		// With 12 diamonds, 10 are paid and one dog with item_id 6 is added.
		Buy(12, 0, true);
		Assert.Equal(new[] { 2, 6 }, new[] { D.diamondPoint, SaveData.instance.userCatList.Single().item_id });
	}

	[Fact]
	public void GetItemGrantsAndSaves() {
		string root = TestScene.NewDevice();
		TestScene.Start(root);
		// Every category listed returns the count it was given.
		foreach (C c in new[] { C.ContinueTicket, C.LifeUp, C.Coin, C.EventContinueTicket, C.Hammer, C.Rainbow, C.LifeLimitPlus, C.Bomb, C.Cross, C.MovePlus, C.Shuffle, C.Diamond })
			Assert.Equal(2, GetItem(c, 0, 2));
		Assert.Equal(4, D.chancePoint);
		D.stageStars = new List<int> { 2 };
		SaveData.instance.stageStarsData.difficult = new List<int> { 3 };
		// The reload at the end shows this call took stageStars from one entry to three, each new
		// entry 1.
		GetItem(C.StageUnlock, 1, 3, 0, false);
		Assert.Equal(2, D.level);
		D.level = 1;
		// Two beds are granted. After the reload, the first one, id 2, is in Cage1.
		GetItem(C.Bed, 2, 1, 0, false);
		GetItem(C.Bed, 3, 1, 0, false);
		GetItem(C.Cat, 6, 1, 80, false);
		Assert.Equal(80, Assert.Single(SaveData.instance.userCatList).scale);
		// The probe is destroyed because the difficult unlock loads the Title scene.
		GameObject probe = new GameObject();
		GetItem(C.DifficultStageUnlock, 1, 3);
		Assert.True(probe == null && Application.loadedLevelName == "Title");
		// After the reload diamondPoint is still 9, so AdFree here does not spend diamonds.
		D.diamondPoint = 9;
		GetItem(C.AdFree, 0, 1);

		TestScene.Start(root);
		Assert.Equal(new[] { 2, 1, 1 }, D.stageStars);
		Assert.Equal(new[] { 3, 1, 1 }, SaveData.instance.stageStarsData.difficult);
		Assert.Equal(new[] { 1, 9, 2 }, new[] { D.level, D.diamondPoint, D.hammerPoint });
		ORMAccess orm = SaveData.instance.oRMAccess;
		Assert.Equal(2, orm.GetDataItemOne(ORMAccess.CategoryType.Bed, ORMAccess.UseFlagType.Cage1).item_id);
		Assert.Equal(2, orm.GetDataItems(ORMAccess.CategoryType.Bed).Count);
	}

	[Fact]
	public void TabsAndIcons() {
		TestScene.Start();
		TestScene.Language(false, false);
		UISprite icon = TestScene.Add<UISprite>(s => s.transform.localScale = new Vector3(100, 50, 1));
		UILabel label = TestScene.Add<UILabel>();
		SetTabSprite(icon, C.BackGround);
		SetTabLabel(label, C.Pool);
		Assert.Equal(new object[] { "s_bt_garden", "Water", BuyDiamondButton.ItemType.Food1, 7, "fd", "Dog Food", "shop_icon_back_ground_3" },
			new object[] { icon.spriteName, label.text, GetItemType(C.Food), GetItemNum(C.Cat), GetItemPost(C.Food),
				GetItemName(C.Food), GetShopItemSpriteName(C.BackGround, 3) });
		NotSupport(icon, label);
		Assert.Equal("block_24_1 Version not supported", icon.spriteName + " " + label.text);
		UpdateTabKeyValue(C.Bed);
		// The key is written as 0.
		Assert.Equal(0, PlayerPrefs.GetInt("FurnitureShopTabKey42", -1));
		Assert.False(GetTabIsNew(C.Bed) || GetTabIsNew(C.Hammer));
		TestScene.Language(true, true);
		SetTabLabel(label, C.Pool);
		Assert.Equal("水飲み場", label.text);

		// The atlases are told apart by name: "n" for normal, "s" for shop, and "d" for the dog
		// atlas at index 2.
		UISprite normal = TestScene.Add<UISprite>(s => s.atlas = TestScene.Add<UIAtlas>(a => a.name = "n"));
		MainManager.instance.catAtlasList = TestScene.Add<CatAtlasList>(l => {
			l.normalSprite = normal; l.shopAtlas = TestScene.Add<UIAtlas>(a => a.name = "s");
			l.catAtlas = new List<UIAtlas> { null, null, TestScene.Add<UIAtlas>(a => a.name = "d") };
		});
		icon.atlas = normal.atlas;
		System.Func<C, int, string> set = (c, id) => SetSpriteName(icon, c, id) + " " + icon.atlas.name + " " + icon.transform.localPosition.z + " " + icon.transform.localScale.y;
		// Dog 3 uses the atlas at index 2 and keeps z -10 and height 50, as the hammer does on the
		// normal atlas. A bed uses the shop atlas at z -20 and height 76.1. Ids with no sprite
		// return an empty name, but still switch to the shop atlas.
		Assert.Equal(new[] { "cat_3_1 d -10 50", "sword n -10 50", "shop_icon_bed_2 s -20 76.1", " s -20 76.1", " s -20 76.1" },
			new[] { set(C.Cat, 3), set(C.Hammer, 0), set(C.Bed, 2), set(C.Bed, 9), set(C.Cat, 99) });
	}
}
