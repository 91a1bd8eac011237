/*
 * Exercises the cage screen's bowl, dog icons, pairing and skill unlocking against the test scene
 * and the save database. Each test resets state with Start and grants items with Get. It then
 * builds a fresh cage through Cage, Filled or Bowl, which overwrite the cage, desc, food and bowl
 * fields, so assertions read the cage built last. Icon reads the cage field when called, so it
 * must follow a cage build.
 */
using System;
using System.Linq;
using Cross.Android;
using UnityEngine;
using Xunit;
using static TestScene;
using C = ORMAccess.CategoryType;
using Shop = BuyDiamondWindow.Category;

public class CageTests {
	const bool JP = true, EN = false;
	CageManager cage;
	MessageWindow desc;
	UISprite food, bowl;

	static ORMAccess Orm { get { return SaveData.instance.oRMAccess; } }
	/// <summary>
	/// The category's row flagged Cage1; tests read it to see which bowl or dog the cage holds.
	/// </summary>
	static Tbl_User_Item InCage(C c) { return Orm.GetDataItemOne(c, ORMAccess.UseFlagType.Cage1); }
	static UISprite Sprite(GameObject p, bool on = true) { UISprite s = Add<UISprite>(null, p); s.gameObject.SetActive(on); return s; }
	static void Get(Shop s, int id) { BuyDiamondWindow.GetItem(s, id, 1); }

	static void Start(bool text = JP, bool button = JP) {
		TestScene.Start();
		VisitManager.VisitMode = false;
		Language(text, button);
	}

	void Cage() {
		Application.LoadLevel("Cage");
		desc = Add<MessageWindow>();
		CatStatusWindow sw = Add<CatStatusWindow>(w => w.catStatusWindow = Add<MessageWindow>());
		CatSelectWindow sel = Add<CatSelectWindow>(s => {
			s.catBuyButton = Add<BillingControllerCustom>(); s.diamondButton = Add<BuyDiamondButton>(); s.valueLabel = Add<UILabel>();
		});
		cage = Add<CageManager>(c => {
			c.catStatusWindow = sw; c.catSelectWindow = sel; c.descriptionWindow = desc; c.catManager = Add<CatManager>(m => m.catSprite = Add<UISprite>());
		});
	}

	// The cage with one icon for each dog kind given, filled at its start.
	CatIcon[] Filled(params int[] cats) {
		Cage();
		// Every icon starts with identity 5 and scale 1; after the frame, owned dogs show values
		// from the save instead, as LockedDogShowsDescriptionOrPrice checks.
		cage.catIcons.AddRange(cats.Select(c => Icon(c, 5, 1)));
		Engine.Frame();
		return cage.catIcons.ToArray();
	}

	/// <summary>
	/// Each call rebuilds the cage with new food and bowl sprites, so calling it again after a
	/// grant or a move shows what is loaded from the save.
	/// </summary>
	BowlManager Bowl() {
		Cage();
		food = Add<UISprite>();
		bowl = Add<UISprite>();
		BowlManager b = cage.catManager.bowlManager = Add<BowlManager>(m => { m.cageManager = cage; m.foodSprite = food; m.bowlObject = bowl.gameObject; m.itemSprite = bowl; m.category = C.Bowl; });
		Engine.Frame();
		return b;
	}

	/// <summary>
	/// Each icon has its own GameObject and CatManager holding dog number, identity and scale; the
	/// heart starts hidden, the lock shows only when locked is set, and the love sprite follows
	/// love.
	/// </summary>
	CatIcon Icon(int catNo, int identity, float scale, bool locked = false, int useFlag = 0, bool love = true) {
		GameObject go = new GameObject("icon");
		CatManager cm = Add<CatManager>(m => { m.catNo = catNo; m.identityNo = identity; m.scale = scale; }, go);
		return Add<CatIcon>(i => {
			i.cageManager = cage; i.catManager = cm; i.useFlag = useFlag; i.dragContents = Add<UIDragScrollView>(null, go);
			i.iconSprite = Sprite(go); i.heartSprite = Sprite(go, false); i.lockSprite = Sprite(go, locked); i.loveSprite = Sprite(go, love);
		}, go);
	}

	[Fact]
	public void BowlFillsCapsEmptiesHidesRecordsAndVisits() {
		Start();
		Bowl();
		Assert.False(On(bowl));
		Get(Shop.Bowl, 2);
		Get(Shop.Food, 3);
		BowlManager b = Bowl();
		Assert.True(bowl.spriteName == "bowl_2" && On(bowl) && food.alpha == 0);
		// With the description window open, a touch does not make the bowl eatable.
		desc.Open();
		b.SendMessage("TouchEventDown");
		Assert.False(b.CanEat());
		desc.Close();
		// Once the window is closed, a touch fills the bowl: food 3 appears as food_3_2 at alpha
		// 1, and another touch shows food_3_1.
		b.SendMessage("TouchEventDown");
		Assert.True(food.spriteName == "food_3_2" && food.alpha == 1);
		b.SendMessage("TouchEventDown");
		Assert.Equal("food_3_1", food.spriteName);
		// 181 frames later the sprite is food_3_2 again; 362 more leave the bowl empty, uneatable
		// and invisible, and a touch then refills it.
		Engine.Frames(181);
		Assert.Equal("food_3_2", food.spriteName);
		Engine.Frames(362);
		Assert.False(b.CanEat() || food.alpha != 0);
		b.SendMessage("TouchEventDown");
		Assert.Equal("food_3_2", food.spriteName);

		// ChangeSprite stores bowl 4 with the manager's local x and y (12, 34) in the cage row,
		// and a rebuilt cage then shows bowl_4.
		Get(Shop.Bowl, 4);
		b = Bowl();
		b.transform.localPosition = new Vector3(12, 34, 0);
		b.ChangeSprite(4);
		Tbl_User_Item row = InCage(C.Bowl);
		Assert.True(row.item_id == 4 && row.pos_x == 12 && row.pos_y == 34);
		Bowl();
		Assert.Equal("bowl_4", bowl.spriteName);

		// Visit mode takes bowl 1 and food 2 from itemInfoList while the saved cage row keeps bowl
		// 4; the static flag is cleared before asserting so a failed assertion cannot leave it on.
		VisitManager.itemInfoList = new() { new() { category = C.Bowl, id = 1 }, new() { category = C.Food, id = 2 } };
		VisitManager.VisitMode = true;
		Bowl().SendMessage("TouchEventDown");
		VisitManager.VisitMode = false;
		Assert.Equal("bowl_1 food_2_2 4", bowl.spriteName + " " + food.spriteName + " " + InCage(C.Bowl).item_id);
	}

	[Fact]
	public void LockedDogShowsDescriptionOrPrice() {
		Start(JP, EN);
		BuyDiamondWindow.GetItem(Shop.Cat, 1, 1, 100);
		BuyDiamondWindow.GetItem(Shop.Cat, 2, 1, 50);
		CatIcon[] icons = Filled(1, 2, 3);
		// Owned dogs are unlocked with identity 0 and their granted scale (100 gives 1, 50 gives
		// 0.5), and dog 1 has use flag 1; unowned dog 3 stays locked with the 5 and 1 that Filled
		// set.
		Assert.Equal("False 0 1 1,False 0 0.5 0,True 5 1 0", string.Join(",", icons.Select(i => On(i.lockSprite) + " " + i.catManager.identityNo + " " + i.catManager.scale + " " + i.useFlag)));
		CatSelectWindow sel = cage.catSelectWindow;
		icons[2].SelectCat();
		Assert.Equal("ステージ20をクリアすると仲間になるよ！", desc.text);
		Assert.False(On(sel.catBuyButton));
		// Locked dog 6 offers a purchase instead: an English prompt, a price, billing product cat6
		// and diamond item Cat6, with all of them shown.
		Icon(6, 0, 1, true).SelectCat();
		Assert.Equal("Buy new dog? ＄0.99 cat6 Cat6", desc.text + " " + sel.valueLabel.text + " " + sel.catBuyButton.BillingProductId + " " + sel.diamondButton.itemType);
		Assert.True(On(desc) && On(sel.catBuyButton) && On(sel.diamondButton));
		BillingControllerCustom.asked.Clear();
		sel.catBuyButton.SendMessage("OnClick");
		Assert.Equal(BillingProductId.cat6, Assert.Single(BillingControllerCustom.asked));
		Get(Shop.Cat, 3);
		Assert.False(On(Filled(3)[0].lockSprite));
	}

	[Fact]
	public void DogOpensStatusRefusesMixingOrGoesIntoCage() {
		Start();
		Get(Shop.Cat, 1);
		Get(Shop.Cat, 2);
		Cage();
		CatIcon dog = Icon(2, 0, 1);
		// Use flag -2 opens the status window with the dog, the identity and the scale as a
		// percent (0.5 gives 50).
		Icon(2, 1, 0.5f, false, -2).SelectCat();
		CatStatusWindow sw = cage.catStatusWindow;
		Assert.True(sw.catNo == 2 && sw.identityNo == 1 && sw.scalePercent == 50);
		Engine.Frame();
		Assert.Equal("cat_1_1", cage.catManager.catSprite.spriteName);
		// While the status window is open, selecting dog 2 disables its drag scroll and leaves dog
		// 1 in the cage.
		dog.SelectCat();
		Assert.True(!dog.dragContents.enabled && InCage(C.Cat).item_id == 1);
		sw.catStatusWindow.Close();

		Icon(1, 0, 1, false, -4).SelectCat();
		Assert.Equal("ミックス中だよ！", desc.text);
		desc.Close();
		MainManager main = MainManager.instance;
		Server.GameServer server = TestScene.Server();
		// With the status window closed, dog 2 goes into the cage: the main manager is flagged,
		// dog 1's row drops to use flag 0, and one upload carries icon_id 2.
		dog.SelectCat();
		Assert.True(main.updateUserOuchiInfo && cage.catManager.catSprite.spriteName == "cat_2_1");
		Assert.Equal("2 0", InCage(C.Cat).item_id + " " + Orm.GetDataItem(C.Cat, 1, 0).use_flag);
		TestScene.Until(() => server.Received.Count > 0);
		server.Stop();
		Assert.Equal("2", Assert.Single(server.Received).Form["icon_id"]);
		// Selecting the dog that is already in the cage leaves updateUserOuchiInfo false.
		dog.SelectCat();
		Assert.False(main.updateUserOuchiInfo);
	}

	[Fact]
	public void PairingTakesTwoGrownDogsAndGreysTheRest() {
		Start();
		Cage();
		CatSelectWindow sel = cage.catSelectWindow;
		sel.couplingFlag = true;
		CatIcon a = Icon(1, 0, 1), b = Icon(2, 0, 1), puppy = Icon(3, 0, 0.5f), third = Icon(4, 0, 1), cold = Icon(5, 0, 1, false, 0, false);
		a.SelectCat(); b.SelectCat(); puppy.SelectCat();
		Assert.True(sel.couplingCatList[0] == a && sel.couplingCatList[1] == b && On(a.heartSprite) && !On(puppy.heartSprite));
		third.SelectCat();
		Assert.True(desc.text == "二匹までだよ！" && !On(third.heartSprite));
		// Picking a again clears slot 0 to null rather than moving b into it.
		a.SelectCat();
		Assert.True(sel.couplingCatList[0] == null && !On(a.heartSprite));
		// With a slot free, third shows white; the half-scale puppy and cold, whose love sprite is
		// off, stay grey.
		Engine.Frame();
		Assert.Equal(new[] { Color.white, Color.grey, Color.grey }, new[] { third.iconSprite.color, puppy.iconSprite.color, cold.iconSprite.color });
	}

	[Fact]
	public void SkillIconShowsSkillCoolTimeLockAndPicks() {
		Start(EN);
		CatSkillSelectWindow.UseCat = null;
		// Two grants of dog 2 give rows with identities 0 and 1; dog 7 is granted once.
		Get(Shop.Cat, 2);
		Get(Shop.Cat, 2);
		Get(Shop.Cat, 7);
		Cage();
		Tbl_User_Item item = Orm.GetDataItem(C.Cat, 2, 0);
		item.skill_used_at = DateTime.Now.AddSeconds(-3474.1);
		Orm.Update(item);
		MessageWindow selWin = Add<MessageWindow>(), unlockWin = Add<MessageWindow>();
		selWin.Open();
		CatSkillSelectWindow ssw = Add<CatSkillSelectWindow>(w => { w.catSkillButton = Add<CatSkillButton>(); w.catSelectWindow = selWin; });
		CatIcon icon = Icon(2, 0, 1);
		GameObject rest = new GameObject("rest"), baloon = new GameObject("baloon");
		icon.skill = true; icon.catSkillSelectWindow = ssw; icon.baloon = baloon; icon.skillRestTimeObject = rest;
		icon.catSkillUnlockWindow = Add<CatSkillUnlockWindow>(w => w.window = unlockWin);
		UILabel normal = icon.skillNormalLabel = Add<UILabel>(), score = icon.skillScoreLabel = Add<UILabel>(), time = icon.skillRestTimeLabel = Add<UILabel>();
		icon.mstCat = SaveData.instance.SearchCat(2); icon.item = item; icon.skillLockSprite = Sprite(icon.gameObject);
		Func<string> texts = () => normal.text + "|" + score.text + "|" + time.text;
		Engine.Frame();
		Assert.Equal("3 more moves|Score x1.5|01:02:05", texts());
		Assert.True(rest.activeSelf && baloon.activeSelf);
		// Picking the still-locked skill opens the unlock window, keeps the select window open and
		// hides the balloon.
		icon.SendMessage("SelectCatSkill");
		Engine.Frame();
		Assert.True(unlockWin.openFlag && selWin.openFlag && !baloon.activeSelf);
		// Dog 7 goes into the cage after the icon took its row; the unlock's button sends its success to its own object.
		Icon(7, 0, 1).SelectCat();
		icon.catSkillUnlockWindow.gameObject.AddComponent<BuyDiamondButton>().category = Shop.SkillUnlock;
		// Success closes the unlock window and hides the lock. The rows show state07 set on the
		// icon's row (dog 2, identity 0), not on dog 7, which now has use flag 1.
		icon.catSkillUnlockWindow.SendMessage("BuySuccess");
		Engine.Frame();
		Assert.True(!unlockWin.openFlag && !On(icon.skillLockSprite));
		Assert.Equal("2 0 1,2 0 0,7 1 0", string.Join(",", Orm.GetDataItems(C.Cat).Select(r => r.item_id + " " + r.use_flag + " " + r.state07)));

		icon.item = Orm.GetDataItem(C.Cat, 2, 1);
		icon.item.state07 = 1;
		icon.mstCat = new Mst_Cat { skill_id = 2, skill_score_id = 5 };
		Engine.Frame();
		Assert.Equal("3 more moves||", texts());
		Assert.False(rest.activeSelf || On(icon.skillLockSprite));
		// An unlocked skill hands its row to the skill button and to the static UseCat, closes the
		// select window and saves dog 2, identity 1.
		icon.SendMessage("SelectCatSkill");
		Assert.True(ssw.catSkillButton.cat == icon.item && CatSkillSelectWindow.UseCat == icon.item && !selWin.openFlag);
		Assert.True(ssw.SaveSkillCatNo == 2 && ssw.SaveSkillCatIdentity == 1);
	}
}
