/*
 * Tracks how much food a bowl holds and shows it as a sprite: a touch adds two portions, EatFood
 * removes one, and CanEat reports whether any remain. Start takes the food id from visit data or
 * from saved cage data, then ChangeSprite draws the bowl and food and records the position.
 */
using UnityEngine;

public class BowlManager : FurnitureManager
{
	public CageManager cageManager;
	public UISprite	foodSprite;
	public GameObject bowlObject;

	int		foodCount	= 0;			// エサの数
	int		foodNo		= 1;			// エサ設定用

	void Start()
	{
		base.Init();

		if (VisitManager.VisitMode)
		{
			var info = VisitManager.GetItemInfo(ORMAccess.CategoryType.Food);
			// -1 stands for no food item.
			foodNo = info == null ? -1 : info.id;
		}
		else
		{
			var item = SaveData.instance.oRMAccess.GetDataItemOne(ORMAccess.CategoryType.Food, ORMAccess.UseFlagType.Cage1);
			foodNo = item == null ? -1 : item.item_id;
		}

		ChangeSprite(itemNo);
	}
	
	public void ChangeSprite(int itemNo)
	{
		this.itemNo = itemNo;
		// An itemNo of -1 hides the bowl.
		bowlObject.SetActive(itemNo != -1);
		itemSprite.spriteName = "bowl_" + itemNo;
		itemSprite.MakePixelPerfect();

		// エサの画像変更
		ChangeFoodSprite(foodNo);

		// 座標をデータベースに記録する
		UpdatePositionDatabase();
	}

	/// <summary>
	/// 餌の画像変更
	/// </summary>
	public void ChangeFoodSprite(int foodNo)
	{
		this.foodNo = foodNo;

		// This keeps the count within 0 to 3: below zero resets it to 0 and hides the food, and
		// above 3 clamps it to 3 and redraws.
		if(foodCount <= 0)
		{
			foodCount			= 0;
			foodSprite.alpha	= 0;
		}
		else if(foodCount >= 1 && foodCount <= 3)
		{
			// 餌のパターンは３パターン ３～１
			foodSprite.alpha	= 1;
			// The suffix runs in reverse, so 3 portions gives food_N_1 and 1 portion gives
			// food_N_3.
			foodSprite.spriteName	= "food_" + foodNo + "_" + (4 - foodCount);
			foodSprite.MakePixelPerfect();
		}
		else if(foodCount >= 4)
		{
			foodCount	= 3;
			ChangeFoodSprite(foodNo);
		}
	}




	private void TouchEventDown ()
	{
		if(cageManager.CheckWindowOpen())
		{
			return;
		}

		// エサを２個つむ
		foodCount += 2;

		// 餌の画像変更
		ChangeFoodSprite(foodNo);
	}
	
	/// <summary>
	/// エサを食べる
	/// </summary>
	public void EatFood()
	{
		// This can drop below zero; ChangeFoodSprite then resets it to 0.
		foodCount --;

		// 餌の画像変更
		ChangeFoodSprite(foodNo);
	}

	/// <summary>
	/// エサが存在するか
	/// </summary>
	public bool CanEat()
	{
		return foodCount > 0;
	}
}
