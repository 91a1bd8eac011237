/*
 * Runs a confirmation dialog that spends the player's diamonds or coins on an item, and holds
 * static shop helpers keyed by Category. Start and Open fill the labels in Japanese or English. A
 * click goes to BuyStart or BuyStartDirectDiamond. Each checks the SaveData balance for the
 * selected currency and, if it covers itemPrise, deducts it and fires the success and then the
 * close CallMethod lists. On a shortfall it sends the player to a top-up button or a billing
 * component. The static helpers map categories to sprites, labels, item counts and PlayerPrefs
 * "new" flags, and GetItem credits a granted item to SaveData and saves.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyDiamondWindow : MonoBehaviour
{
	/// <summary>
	/// Display names for the currencies and the hammer item, in Japanese and English.
	/// </summary>
	public const string cashNameJp = "ダイヤ";
	public const string cashNameEn = "Diamond";

	public const string CoinNameJp = "コイン";
	public const string CoinNameEn = "Coin";
	
	public const string hammmerNameJp = "ハンマー";
	public const string hammmerNameEn = "Hammer";

	[HideInInspector]
	private const string text2Jp = "ダイヤと交換しますか？";
	[HideInInspector]
	private const string text2En = "Do you want to use this?";

	/// <summary>
	/// Values have gaps. GetItem converts the range Cat (41) through Hurdle (50) arithmetically, so
	/// renumbering or inserting members in that range changes which ORMAccess.CategoryType each one
	/// maps to. Toy (46) comes before Food (47) there.
	/// </summary>
	public enum Category
	{
		None = -1,
		AdFree = 0,
		Coin = 1,
		Cash = 2,
		ContinueTicket = 3,
		GachaTicket = 4,
		LifeUp = 5,
		Hammer = 11,
		Rainbow = 12,
		LifeLimitPlus = 13,
		Slow = 14,
		Bomb = 15,
		Cross = 16,
		StagePlayUnlock = 17,
		CatCapacity = 18,
		BabyCatCapacity = 19,
		ItemPack = 20,
		Diamond = 21,
		Diamond_2 = 22,
		Diamond_3 = 23,
		Diamond_4 = 24,
		Diamond_5 = 25,
		Diamond_6 = 26,
		StageUnlock = 31,
		DifficultStageUnlock = 32,
		EventContinueTicket = 33,
		Badge = 34,
		MovePlus = 35,
		Shuffle = 36,
		Skill = 37,
		SkillUnlock = 38,
		Cat = 41,
		Bed = 42,
		Bowl = 43,
		Pool = 44,
		Ground = 45,
		Food = 47,
		Toy = 46,
		BackGround = 48,
		Fence = 49,
		Hurdle = 50,
		FurnitureMax = 69,
		CouplingShortening = 71,
	}

	public enum ItemId
	{
		Buy = 0,
		Use,
		Get,
		Roulette,
		BuyCoin,
	}

	/// <summary>
	/// Number of buyable items per furniture category. GetItemNum returns these, and the furniture
	/// sprite lookup accepts only item ids from 1 up to the matching value.
	/// </summary>
	public const int BuyCatMax = 7;
	public const int BedMax = 4;
	public const int BowlMax = 4;
	public const int PoolMax = 4;
	public const int GroundMax = 4;
	public const int FoodMax = 4;
	public const int BackGroundMax = 4;
	public const int FenceMax = 4;
	public const int HurdleMax = 4;
	public const int ToyMax = 4;

	/// <summary>
	/// Prefix of the PlayerPrefs keys for tab "new" markers. The category's integer value is
	/// appended, so Bed gives "FurnitureShopTabKey42".
	/// </summary>
	private const string FurnitureShopTabKey = "FurnitureShopTabKey";

	// Use this for initialization
	void Start ()
	{
		InitBuy();
	}

	void Update()
	{
		UpdateFacebookButtonLabel();
	}

	/// <summary>
	/// A click on this component's object follows the same direct or normal route as BuyStart.
	/// </summary>
	void OnClick()
	{
		if(directFlag)
		{
			BuyStartDirectDiamond();
		}
		else
		{
			BuyStart();
		}
	}

	//------------------------------------------------
	//購入初期化
	//------------------------------------------------
	private void InitBuy()
	{
		// Chooses the title and text pair by language. diamondText shows the price with an "x"
		// prefix, so a price of 30 reads "x30". Newlines are then stripped from the body text.
		if(MainManager.instance.GetLanguageIsJapanese(false))
		{
			title.text = titleJp;
			text.text = textJp;
			text2.text = text2Jp;
		}
		else
		{
			title.text = titleEn;
			text.text = textEn;
			text2.text = text2En;
		}
		diamondText.text = "x" + itemPrise.ToString();
		text.text = text.text.Replace ("\n", string.Empty);
		SetyesButtonPosDefault();
	}

	/// <summary>
	/// Stores the yes button's layout position once. Vector3.zero marks "not yet stored", so later
	/// calls keep the first value even after Open has moved the button.
	/// </summary>
	private void SetyesButtonPosDefault()
	{
		if(yesButton != null
		   && yesButtonPosDefault == Vector3.zero)
		{
			yesButtonPosDefault = yesButton.transform.localPosition;
		}
	}

	public void Open()
	{
		// Repeats the label setup from InitBuy, because titles, texts and itemPrise may be
		// assigned after Start and before the window is shown.
		window.openFlag = true;
		if(MainManager.instance.GetLanguageIsJapanese(false))
		{
			title.text = titleJp;
			text.text = textJp;
			text2.text = text2Jp;
		}
		else
		{
			title.text = titleEn;
			text.text = textEn;
			text2.text = text2En;
		}
		diamondText.text = "x" + itemPrise.ToString();

		// Outside Japanese, faceBookFlag is cleared, so no share button can appear.
		if(!MainManager.instance.GetLanguageIsJapanese(false)
		   && !DiamondShop.FacebookFlag
		   )
		{
			faceBookFlag = false;
		}

		if(!MainManager.instance.GetLanguageIsJapanese(false)){
			faceBookFlag = false;
		}

		// When a share button is shown, the yes button sits at its stored position beside it.
		// Otherwise both share buttons are hidden and the yes button is centred by setting x to 0
		// while keeping y and z.
		if(faceBookButton != null
		   && yesButton != null)
		{
			if(faceBookFlag)
			{
				bool isLine = MainManager.instance.GetLanguageIsJapanese(false)
					&& Random.Range(0, 2) == 0
					&& lineButton != null;

				if(!DiamondShop.FacebookFlag)
				{
					isLine = true;
				}
			
				// After this assignment, a true faceBookFlag hides faceBookButton and shows
				// lineButton when lineButton is set.
				isLine = true; //line

				faceBookButton.SetActive(!isLine);

				if(lineButton != null)
				{
					lineButton.SetActive(isLine);
				}
				SetyesButtonPosDefault();
			
				// SetyesButtonPosDefault runs first, so a position is recorded before the button
				// is moved for the first time.
				yesButton.transform.localPosition = yesButtonPosDefault;
			}
			else
			{
				faceBookButton.SetActive(false);

				if(lineButton != null)
				{
					lineButton.SetActive(false);
				}
				SetyesButtonPosDefault();
			
				pos = yesButtonPosDefault;
				pos.x = 0f;
				yesButton.transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Runs every frame from Update, so the label follows whatever MainManager currently returns.
	/// </summary>
	void UpdateFacebookButtonLabel()
	{
		if(facebookButtonLabel != null)
		{
			facebookButtonLabel.text = MainManager.instance.GetFacebookButtonLabel();
		}
	}

	public void Close()
	{
		window.openFlag = false;
	}
	
	/// <summary>
	/// directFlag sends the click to the direct variant. That variant also handles its own
	/// shortfall by starting billing for diamonds.
	/// </summary>
	public void BuyStart()
	{
		if(directFlag){
			BuyStartDirectDiamond();
			return;
		}

		Debug.Log ("OnClickBuy");
					
		// Example: itemPrise 30 with diamondPoint 50 leaves 20 after purchase. With diamondPoint
		// 25 the purchase falls through to the else branch and nothing is deducted.
		if ((currency == BuyDiamondButton.CurrencyType.Diamond && SaveData.instance.data.diamondPoint >= itemPrise)
			|| (currency == BuyDiamondButton.CurrencyType.Coin && SaveData.instance.data.coinNum >= itemPrise)
		    ) {
			
			if (currency == BuyDiamondButton.CurrencyType.Diamond) {							
				SaveData.instance.data.diamondPoint -= itemPrise;
			}
			else if (currency == BuyDiamondButton.CurrencyType.Coin) {							
				SaveData.instance.data.coinNum -= itemPrise;
			}

			// Success callbacks fire in list order and before the close callbacks, so close
			// handlers see the purchase already applied.
			for(int i = 0;i < buySccessMethodList.Count;i++)
			{
				buySccessMethodList[i].Send();
			}

			for(int i = 0;i < buyCloseMethodList.Count;i++)
			{
				buyCloseMethodList[i].Send();
			}
		
			window.openFlag = false;
			// The purchase sound plays only here. BuyStartDirectDiamond closes without it.
			MainManager.instance.PlaySound(MainManager.SoundType.BuyItem);
		} else {
			// On a shortfall, the Diamond currency uses plusButton and any other currency uses
			// coinButton. The chosen button's TouchMessage targets are replayed as if it had been
			// tapped. DontRequireReceiver lets targets without the named method pass silently.
			GameObject obj = (currency == BuyDiamondButton.CurrencyType.Diamond) ? plusButton : coinButton;
			if (obj != null) {
				TouchMessage msg = obj.GetComponent<TouchMessage> ();
				for (int i = 0; i < msg.sendObjects.Count; i++) {
					if (msg.sendObjects [i].sendObject != null) {
						msg.sendObjects [i].sendObject.SendMessage (msg.sendObjects [i].methodName, msg.sendObjects [i].stringParam, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the same balance check, deduction and callback order as BuyStart. It differs only in
	/// playing no sound and in its shortfall handling.
	/// </summary>
	public void BuyStartDirectDiamond()
	{
		Debug.Log ("OnClickBuy");
					
		if ((currency == BuyDiamondButton.CurrencyType.Diamond && SaveData.instance.data.diamondPoint >= itemPrise)
			|| (currency == BuyDiamondButton.CurrencyType.Coin && SaveData.instance.data.coinNum >= itemPrise)
		    ) {
			
			if (currency == BuyDiamondButton.CurrencyType.Diamond) {							
				SaveData.instance.data.diamondPoint -= itemPrise;
			}
			else if (currency == BuyDiamondButton.CurrencyType.Coin) {							
				SaveData.instance.data.coinNum -= itemPrise;
			}
			
			for(int i = 0;i < buySccessMethodList.Count;i++)
			{
				buySccessMethodList[i].Send();
			}
			
			for(int i = 0;i < buyCloseMethodList.Count;i++)
			{
				buyCloseMethodList[i].Send();
			}
			
			window.openFlag = false;
		} else {
			bool isbilling = false;

			// A coin shortfall replays coinButton's TouchMessage targets. A diamond shortfall
			// starts a purchase through a BillingControllerCustom component on this same
			// GameObject, if one is attached.
			if(currency == BuyDiamondButton.CurrencyType.Coin
			   || isbilling
			   )
			{
				GameObject obj = (currency == BuyDiamondButton.CurrencyType.Diamond) ? plusButton : coinButton;
				if (obj != null) {
					TouchMessage msg = obj.GetComponent<TouchMessage> ();
					for (int i = 0; i < msg.sendObjects.Count; i++) {
						if (msg.sendObjects [i].sendObject != null) {
							msg.sendObjects [i].sendObject.SendMessage (msg.sendObjects [i].methodName, msg.sendObjects [i].stringParam, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			else
			{
				Cross.Android.BillingControllerCustom billingController = gameObject.GetComponent<Cross.Android.BillingControllerCustom>();
				if(billingController != null)
				{
					billingController.OnClickExecuteOnCode();
				}
			}
		}
	}

	/// <summary>
	/// Logs an item and currency change remotely. The parameters are sent as alternating key/value
	/// strings: stageNumber goes under "coin_type", the diamond amounts under the coin_* keys, and
	/// itemNum, itemBefore and itemAfter under user_state01 to user_state03. The request runs once
	/// Start is called, and this method returns without waiting for a result.
	/// </summary>
	static public void SendUserItemsData(int itemCategory, int itemId, int stageNumber, int itemNum, int itemBefore, int itemAfter, int diamondValue, int diamondBefore, int diamondAfter)
	{
		ObveZa.MonoBehaviour.WWW.Json.JsonOperation jsonOperation = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create(
			"http://api.dog-game.example:8080/DogLifeWeb/rest/history/insertUserItems",
			new string[]{
				"device_id", Global.deviceId,
				"item_category", itemCategory.ToString(),
				"item_id", itemId.ToString(),
				"coin_type", stageNumber.ToString(),
				"coin_usage", diamondValue.ToString(),
				"coin_before", diamondBefore.ToString(),
				"coin_after", diamondAfter.ToString(),
				"user_state01", itemNum.ToString(),
				"user_state02", itemBefore.ToString(),
				"user_state03", itemAfter.ToString(),
				"app_ver", "1"
			}
		);
		
		jsonOperation.Start();
	}

	/// <summary>
	/// Only the furniture categories Cat through Hurdle get a tab icon. Ground and BackGround share
	/// the garden icon, and any other category sets an empty sprite name.
	/// </summary>
	static public void SetTabSprite(UISprite sprite, Category category)
	{
		string spriteName = string.Empty;
		switch(category)
		{
		case Category.Cat:
			spriteName = "s_bt_dog";
			break;
		case Category.Bed:
			spriteName = "s_bt_bed";
			break;
		case Category.Bowl:
			spriteName = "s_bt_bowl";
			break;
		case Category.Pool:
			spriteName = "s_bt_pool";
			break;
		case Category.Ground:
			spriteName = "s_bt_garden";
			break;
		case Category.Food:
			spriteName = "s_bt_food";
			break;
		case Category.Toy:
			spriteName = "s_bt_toy";
			break;
		case Category.BackGround:
			spriteName = "s_bt_garden";
			break;
		case Category.Fence:
			spriteName = "s_bt_fence";
			break;
		case Category.Hurdle:
			spriteName = "s_bt_hurdle";
			break;
		}
		
		sprite.spriteName = spriteName;
	}
	
	/// <summary>
	/// Tab captions follow the same category set as SetTabSprite. Ground and BackGround both read
	/// "Environment", and unlisted categories give an empty label.
	/// </summary>
	static public void SetTabLabel(UILabel label, Category category)
	{
		string labelName = string.Empty;
		switch(category)
		{
		case Category.Cat:
			labelName = MainManager.Japanese()? "わんこ" : "Dog";
			break;
		case Category.Bed:
			labelName = MainManager.Japanese()? "ベッド" : "Bed";
			break;
		case Category.Bowl:
			labelName = MainManager.Japanese()? "ボウル" : "Bowl";
			break;
		case Category.Pool:
			labelName = MainManager.Japanese()? "水飲み場" : "Water";
			break;
		case Category.Ground:
			labelName = MainManager.Japanese()? "環境" : "Environment";
			break;
		case Category.Food:
			labelName = MainManager.Japanese()? "ごはん" : "Food";
			break;
		case Category.Toy:
			labelName = MainManager.Japanese()? "おもちゃ" : "Toy";
			break;
		case Category.BackGround:
			labelName = MainManager.Japanese()? "環境" : "Environment";
			break;
		case Category.Fence:
			labelName = MainManager.Japanese()? "柵" : "Fence";
			break;
		case Category.Hurdle:
			labelName = MainManager.Japanese()? "ハードル" : "Hurdle";
			break;
		}
		
		label.text = labelName;
	}
	
	/// <summary>
	/// Returns the first ItemType of each furniture category, or ItemType.Max for any category
	/// without shop items.
	/// </summary>
	static public BuyDiamondButton.ItemType GetItemType(Category category)
	{
		switch(category)
		{
		case Category.Cat:
			return BuyDiamondButton.ItemType.Cat1;
		case Category.Bed:
			return BuyDiamondButton.ItemType.Bed1;
		case Category.Bowl:
			return BuyDiamondButton.ItemType.Bowl1;
		case Category.Pool:
			return BuyDiamondButton.ItemType.Pool1;
		case Category.Ground:
			return BuyDiamondButton.ItemType.Ground1;
		case Category.Food:
			return BuyDiamondButton.ItemType.Food1;
		case Category.Toy:
			return BuyDiamondButton.ItemType.Toy1;
		case Category.BackGround:
			return BuyDiamondButton.ItemType.BackGround1;
		case Category.Fence:
			return BuyDiamondButton.ItemType.Fence1;
		case Category.Hurdle:
			return BuyDiamondButton.ItemType.Hurdle1;
		default:
			return BuyDiamondButton.ItemType.Max;
		}
	}
	
	/// <summary>
	/// Cat allows 7 items and each other furniture category 4. Any other category returns 0, which
	/// makes every item id fail the range check in the private GetItemSpriteName.
	/// </summary>
	static public int GetItemNum(Category category)
	{
		switch(category)
		{
		case Category.Cat:
			return BuyCatMax;
		case Category.Bed:
			return BedMax;
		case Category.Bowl:
			return BowlMax;
		case Category.Pool:
			return PoolMax;
		case Category.Ground:
			return GroundMax;
		case Category.Food:
			return FoodMax;
		case Category.Toy:
			return ToyMax;
		case Category.BackGround:
			return BackGroundMax;
		case Category.Fence:
			return FenceMax;
		case Category.Hurdle:
			return HurdleMax;
		default:
			return 0;
		}
	}
	
	public const int NewBed = 0;
	public const int NewBowl = 0;
	public const int NewPool = 0;
	public const int NewGround = 0;
	public const int NewFood = 0;
	public const int NewBackGround = 0;
	public const int NewFence = 0;
	public const int NewHurdle = 0;
	public const int NewToy = 0;

	/// <summary>
	/// Writes the category's current "new" value. GetTabIsNew then reports false until
	/// GetTabNewValue returns a larger number.
	/// </summary>
	static public void UpdateTabKeyValue(Category category)
	{
		int categoryInt = (int)category;
		PlayerPrefs.SetInt(FurnitureShopTabKey + categoryInt.ToString(), GetTabNewValue(category));
	}

	static public int GetTabKeyValue(Category category)
	{
		int categoryInt = (int)category;
		// Categories never written read as 0.
		return PlayerPrefs.GetInt(FurnitureShopTabKey + categoryInt.ToString(), 0);
	}

	//Return true if new category
	static public bool GetTabIsNew(Category category)
	{
		// Example: if NewBed were 1 and nothing was stored yet, 0 < 1 marks the Bed tab as new.
		// With every New* constant at 0, no tab is new. Categories outside the switch return -1
		// and are never new.
		return GetTabKeyValue(category) < GetTabNewValue(category);
	}

	static public int GetTabNewValue(Category category)
	{
		switch(category)
		{
		case Category.Cat:
			return 0;
		case Category.Bed:
			return NewBed;
		case Category.Bowl:
			return NewBowl;
		case Category.Pool:
			return NewPool;
		case Category.Ground:
			return NewGround;
		case Category.Food:
			return NewFood;
		case Category.BackGround:
			return NewBackGround;
		case Category.Fence:
			return NewFence;
		case Category.Hurdle:
			return NewHurdle;
		case Category.Toy:
			return NewToy;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Returns a short code string per furniture category, and an empty string for all others.
	/// </summary>
	static public string GetItemPost(Category category)
	{
		switch(category)
		{
		case Category.Cat:
			return "c";
		case Category.Bed:
			return "h";
		case Category.Bowl:
			return "b";
		case Category.Pool:
			return "t";
		case Category.Ground:
			return "f";
		case Category.Food:
			return "fd";
		case Category.BackGround:
			return "w";
		case Category.Fence:
			return "wd";
		case Category.Hurdle:
			return "m";
		case Category.Toy:
			return "d";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Item names for the furniture categories. These differ in places from SetTabLabel: Pool gives
	/// "Pool" rather than "Water", and Ground gives "Garden".
	/// </summary>
	static public string GetItemName(Category category)
	{
		bool japanese = MainManager.instance.GetLanguageIsJapanese();
		
		switch(category)
		{
		case Category.Cat:
			return japanese? "わんこ" : "Dog";
		case Category.Bed:
			return japanese? "ベッド" : "Bed";
		case Category.Bowl:
			return japanese? "ボウル" : "Bowl";
		case Category.Pool:
			return japanese? "水飲み場" : "Pool";
		case Category.Ground:
			return japanese? "お庭" : "Garden";
		case Category.Food:
			return japanese? "ごはん" : "Dog Food";
		case Category.BackGround:
			return japanese? "お庭" : "Garden";
		case Category.Fence:
			return japanese? "フェンス" : "Fence";
		case Category.Hurdle:
			return japanese? "ハードル" : "Hurdle";
		case Category.Toy:
			return japanese? "オモチャ" : "Toy";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Example: Bed with item 2 gives "shop_icon_bed_2". Cat gives only the prefix "shop_icon_",
	/// because its part is empty.
	/// </summary>
	static public string GetShopItemSpriteName(Category category, int itemId)
	{
		string sprite = "shop_icon_";
		sprite += GetItemSpriteName(category, itemId);
		return sprite;
	}

	static public string GetItemSpriteName(Category category, int itemId)
	{
		string retval = string.Empty;
		switch(category)
		{
		case Category.Cat:
			retval = string.Empty;
			break;
		case Category.Bed:
			retval = "bed_" + itemId;
			break;
		case Category.Bowl:
			retval = "bowl_" + itemId;
			break;
		case Category.Pool:
			retval = "pool_" + itemId;
			break;
		case Category.Ground:
			retval = "ground_" + itemId;
			break;
		case Category.Food:
			retval = "food_" + itemId;
			break;
		case Category.BackGround:
			retval = "back_ground_" + itemId;
			break;
		case Category.Fence:
			retval = "fence_" + itemId;
			break;
		case Category.Hurdle:
			retval = "hurdle_" + itemId;
			break;
		case Category.Toy:
			retval = "toy_" + itemId;
			break;
		}

		return retval;
	}
	
	/// <summary>
	/// Sets the sprite's name for a category and item and returns that name. Categories without a
	/// case leave both empty. For cats and furniture the atlas is chosen inside the case. For
	/// everything else the sprite is switched to the normal atlas when its current atlas has a
	/// different name.
	/// </summary>
	static public string SetSpriteName(UISprite sprite, Category category, int itemId)
	{		
		string sp = string.Empty;
		bool isSpriteAlready = false;
		switch (category) {
		case BuyDiamondWindow.Category.ContinueTicket:
			sp = "continue";
			break;
		case BuyDiamondWindow.Category.LifeUp:

			sp = "life";
			break;
		case BuyDiamondWindow.Category.Hammer:
			sp = "sword";
			break;
		case BuyDiamondWindow.Category.Rainbow:
			sp = "block_19_1";
			break;
		case BuyDiamondWindow.Category.LifeLimitPlus:
			sp = "add_life";
			break;
		case BuyDiamondWindow.Category.Bomb:
			sp = "block_16_1";
			break;
		case BuyDiamondWindow.Category.Cross:
			sp = "block_14_1";
			break;
		case BuyDiamondWindow.Category.Diamond:
			sp = "diamond";
			break;
		case BuyDiamondWindow.Category.Coin:
			sp = "coin";
			break;		
		case BuyDiamondWindow.Category.StageUnlock:
			sp = "frame_6_1";
			break;
		case BuyDiamondWindow.Category.DifficultStageUnlock:
			sp = "frame_6_6";
			break;
		case Category.EventContinueTicket:
			sp = "continue_event";
			break;
		case Category.Badge:
			sp = "event_badge";
			break;
		case BuyDiamondWindow.Category.MovePlus:
			sp = "move_plus";
			break;
		case BuyDiamondWindow.Category.Shuffle:
			sp = "shuffle";
			break;
		// A cat id must lie between 1 and the size of mst_catList. Out of range, the sprite name
		// becomes empty and the atlas is left as it was, because isSpriteAlready still skips the
		// atlas switch.
		case Category.Cat:
			if(itemId <= SaveData.instance.mst_catList.Count
			   && itemId > 0
			   )
			{
				sprite.atlas = MainManager.instance.catAtlasList.GetAtlas(itemId);
				// The z offset of 10 accumulates with each call on the same sprite.
				sprite.transform.localPosition += Vector3.back * 10f;
				sp = CatManager.GetImageName(itemId, 1);
			}
			isSpriteAlready = true;
			break;
		case BuyDiamondWindow.Category.Bed:
		case BuyDiamondWindow.Category.Bowl:
		case BuyDiamondWindow.Category.Pool:
		case BuyDiamondWindow.Category.Ground:
		case BuyDiamondWindow.Category.Toy:
		case BuyDiamondWindow.Category.Food:
		case BuyDiamondWindow.Category.BackGround:
		case BuyDiamondWindow.Category.Fence:
		case BuyDiamondWindow.Category.Hurdle:
			sp = GetItemSpriteName(sprite, itemId, category);
			isSpriteAlready = true;
			break;
		}
		
		if(!isSpriteAlready
		   && MainManager.instance.catAtlasList != null
		   && MainManager.instance.catAtlasList.normalSprite != null
		   && sprite.atlas.name != MainManager.instance.catAtlasList.normalSprite.atlas.name)
		{
			sprite.atlas = MainManager.instance.catAtlasList.normalSprite.atlas;
		}
		
		sprite.spriteName = sp;
		
		return sp;
	}

	/// <summary>
	/// A furniture id must lie between 1 and GetItemNum, for example 1 to 4 for Bed. Valid ids
	/// switch to the shop atlas, push the sprite back by 10 and squash its height. With an x scale
	/// of 1.0, y becomes 0.761.
	/// </summary>
	static private string GetItemSpriteName(UISprite sprite, int itemId, Category category)
	{
		string retval = string.Empty;
		if(itemId <= BuyDiamondWindow.GetItemNum(category)
		   && itemId > 0
		   )
		{
			sprite.atlas = MainManager.instance.catAtlasList.shopAtlas;
			sprite.transform.localPosition += Vector3.back * 10f;
			retval = GetShopItemSpriteName(category, itemId);
			{
				Vector3 scale = sprite.transform.localScale;
				scale.y = scale.x * 0.761f;
				sprite.transform.localScale = scale;
			}
		}
		return retval;
	}

	/// <summary>
	/// Replaces an item's name and icon with a "Version not supported" label and a fixed sprite.
	/// </summary>
	static public void NotSupport(UISprite iconSprite, UILabel itemNameLabel)
	{
		itemNameLabel.text = MainManager.instance.GetLanguageIsJapanese(false)? "バージョン未対応": "Version not supported";
		iconSprite.spriteName = "block_24_1";
	}

	/// <summary>
	/// Adds itemNum of the granted item to SaveData. It returns the new total for counter
	/// categories and 0 for stage unlocks, furniture and unlisted categories. SaveData.Save runs at
	/// the end in every case.
	/// </summary>
	static public int GetItem(Category category, int itemId, int itemNum, int scale = 0, bool reloadScene = true)
	{
		int retval = 0;

		switch(category)
		{
			case Category.ContinueTicket:
				SaveData.instance.data.continuePoint += itemNum;
				retval = SaveData.instance.data.continuePoint;
				break;
			case Category.LifeUp:
				SaveData.instance.data.chancePoint += itemNum;
				retval = SaveData.instance.data.chancePoint;
				break;
			case Category.Coin:
				SaveData.instance.data.coinNum += itemNum;
				retval = SaveData.instance.data.coinNum;
				break;
			case Category.EventContinueTicket:
				SaveData.instance.data.eventContinueTicket += itemNum;
				retval = SaveData.instance.data.eventContinueTicket;
				break;
			case Category.Hammer:
				SaveData.instance.data.hammerPoint += itemNum;
				retval = SaveData.instance.data.hammerPoint;
				break;
			case Category.Rainbow:
				SaveData.instance.data.rainbowPoint += itemNum;
				retval = SaveData.instance.data.rainbowPoint;
				break;
			case Category.LifeLimitPlus:
				// Raises both the chance limit and the current chances by itemNum, and returns the
				// new limit.
				SaveData.instance.data.addChance += itemNum;
			SaveData.instance.data.chancePoint += itemNum;
				retval = SaveData.instance.data.addChance;
				break;
			case Category.Bomb:
				SaveData.instance.data.bombPoint += itemNum;
				retval = SaveData.instance.data.bombPoint;
				break;
			case Category.Cross:
				SaveData.instance.data.crossPoint += itemNum;
				retval = SaveData.instance.data.crossPoint;
				break;
			case Category.MovePlus:
				SaveData.instance.data.movePlus += itemNum;
				retval = SaveData.instance.data.movePlus;
				break;
			case Category.Shuffle:
				SaveData.instance.data.shuffleNum += itemNum;
				retval = SaveData.instance.data.shuffleNum;
				break;
			case Category.Diamond:
				SaveData.instance.data.diamondPoint += itemNum;
				retval = SaveData.instance.data.diamondPoint;
				break;
			case Category.StageUnlock:
				WorldManager.worldMode = WorldManager.Mode.Normal;
				// Raises the stars of stages 1 to itemNum to at least itemId, appending missing
				// entries and never lowering a higher value. Example: stars [1] with itemNum 3 and
				// itemId 3 become [3,3,3], and stages 1, 2 and 3 are saved.
				for(int add = 0; add < itemNum; ++add){
					if(SaveData.instance.data.stageStars.Count < add + 1)
					{
						SaveData.instance.data.stageStars.Add(itemId);
					}
					else if (SaveData.instance.data.stageStars[add] < itemId)
					{
						SaveData.instance.data.stageStars[add] = itemId;
					}
					SaveData.instance.StageSave((int)WorldManager.worldMode, add + 1, SaveData.instance.data.stageStars[add]);
				}
				SaveData.instance.SetLevelFromStar(true);
				// reloadScene reloads the current scene so the unlock shows on screen. Passing
				// false leaves the reload to the caller.
				if(reloadScene)SceneManager2.instance.Load(Application.loadedLevelName);
				break;
			case Category.DifficultStageUnlock:
				WorldManager.worldMode = WorldManager.Mode.Difficult;
				// Works like the normal stage unlock but on the difficult list, and does not
				// recalculate the level from stars.
				for(int add = 0; add < itemNum; ++add){
					if(SaveData.instance.stageStarsData.difficult.Count < add + 1)
					{
						SaveData.instance.stageStarsData.difficult.Add(itemId);
					}
					else if (SaveData.instance.stageStarsData.difficult[add] < itemId)
					{
						SaveData.instance.stageStarsData.difficult[add] = itemId;
					}
					SaveData.instance.StageSave((int)WorldManager.worldMode, add + 1, SaveData.instance.stageStarsData.difficult[add]);
				}
				if(reloadScene)SceneManager2.instance.Load(Application.loadedLevelName);
				break;
			default:
				// Cat through Hurdle map to CategoryType by offset from Cat plus one. For example,
				// Cat (41) becomes 1, Bed (42) becomes 2 and Hurdle (50) becomes 10. scale is
				// passed on to GetCatGift. The user's cat list is reloaded only for cats.
				if((category >= Category.Cat) && (category <= Category.Hurdle))
				{
					ORMAccess.CategoryType categoryType = (ORMAccess.CategoryType)((int)category - (int)Category.Cat + 1);
					MainManager.instance.GetCatGift(categoryType, itemId, scale);
				
					if(categoryType == ORMAccess.CategoryType.Cat)
					{
						SaveData.instance.LoadUserCat();
					}

					if(reloadScene)SceneManager2.instance.Load(Application.loadedLevelName);
				}
				break;
		}


		SaveData.instance.Save();
		return retval;
	}

	[HideInInspector]
	public string titleJp;
	[HideInInspector]
	public string titleEn;

	/// <summary>
	/// The title, body and price labels are filled by InitBuy and Open.
	/// </summary>
	public UILabel title;
	public UISprite itemSprite;
	public int itemNo = -1;
	public UILabel text;
	[HideInInspector]
	public string textJp;
	[HideInInspector]
	public string textEn;
	public UILabel text2;
	public UILabel diamondText;
	
	[HideInInspector]
	public int itemPrise;
	
	[HideInInspector]
	public BuyDiamondButton.CurrencyType currency;
	
	public GameObject plusButton;
	public GameObject coinButton;

	/// <summary>
	/// Called in order after a successful deduction. The success list runs entirely before the
	/// close list.
	/// </summary>
	public List<CallMethod> buySccessMethodList;
	public List<CallMethod> buyCloseMethodList;

	public MessageWindow window;

	/// <summary>
	/// When set, clicks use BuyStartDirectDiamond, so a diamond shortfall starts billing instead of
	/// replaying plusButton's messages.
	/// </summary>
	[HideInInspector]
	public bool directFlag = false;

	/// <summary>
	/// Requests a share button in Open. Open clears it for non-Japanese players.
	/// </summary>
	[HideInInspector]
	public bool faceBookFlag = false;
	public GameObject faceBookButton;
	public GameObject lineButton;
	public GameObject yesButton;
	/// <summary>
	/// The yes button's recorded layout position. Zero means it has not been stored yet.
	/// </summary>
	private Vector3 yesButtonPosDefault;

	/// <summary>
	/// Working vector that Open uses to build the centred yes button position.
	/// </summary>
	private Vector3 pos;
	
	public UILabel facebookButtonLabel;
}
