/*
 * Keeps one piece of cage furniture in step with the saved data. Init reads which item of its
 * category is in the cage, taking it from the visit data while visiting. UpdatePositionDatabase
 * writes the piece's position back.
 */
using UnityEngine;

/// <summary>
/// A piece of furniture in the cage: the cage's item of its category.
/// </summary>
public class FurnitureManager : MonoBehaviour {
	public ORMAccess.CategoryType category;
	public UISprite itemSprite;
	[HideInInspector]
	public int itemNo = -1;

	// ケージに置かれた自分のカテゴリのアイテムを読む(なければ -1)
	public void Init() {
		// While visiting, the item comes from VisitManager and the player's own table is not read.
		if (VisitManager.VisitMode) {
			VisitManager.ItemInfo info = VisitManager.GetItemInfo(category);
			itemNo = info == null ? -1 : info.id;
			return;
		}
		Tbl_User_Item item = SaveData.instance.oRMAccess.GetDataItemOne(category, ORMAccess.UseFlagType.Cage1);
		itemNo = item == null ? -1 : item.item_id;
	}

	// 自分のアイテム番号と座標をケージのアイテムとして記録する
	public void UpdatePositionDatabase() {
		if (VisitManager.VisitMode || itemNo == -1) {
			return;
		}
		ORMAccess orm = SaveData.instance.oRMAccess;
		// The first row with this item number is used. PutInCage stores its position and also
		// makes it this category's cage row.
		Tbl_User_Item item = orm.GetDataItems(category).Find(i => i.item_id == itemNo);
		if (item == null) {
			return;
		}
		item.pos_x = transform.localPosition.x;
		item.pos_y = transform.localPosition.y;
		orm.PutInCage(item);
	}
}
