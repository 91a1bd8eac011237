/*
 * Opens the skill unlock window for a dog icon. When the purchase button on the same object
 * succeeds, it marks that dog's skill as bought.
 */
using UnityEngine;

public class CatSkillUnlockWindow : MonoBehaviour {
	private const string SaveSkillCatTapKey = "SaveSkillCatTap";

	public MessageWindow window;
	[HideInInspector]
	public CatIcon catIcon;

	// 一度タップしたらタッチ誘導を出さない
	public bool SaveSkillCatTap {
		get { return PlayerPrefs.GetInt(SaveSkillCatTapKey, 0) == 1; }
		set { PlayerPrefs.SetInt(SaveSkillCatTapKey, value ? 1 : 0); }
	}

	public void OpenUnlockWindow(CatIcon icon) {
		catIcon = icon;
		SaveSkillCatTap = true;
		window.Open();
	}

	// 解放ボタン(同じオブジェクトのBuyDiamondButton)の購入成功
	void BuySuccess() {
		// ケージの出し入れはデータベースの行にあるので、今の行に書く
		ORMAccess orm = SaveData.instance.oRMAccess;
		// The row is read again by number and identity. state07 is set on both that row and the
		// icon's copy so the two agree, and the row is then written back.
		Tbl_User_Item row = orm.GetDataItem(ORMAccess.CategoryType.Cat, catIcon.item.item_id, catIcon.item.state03);
		row.state07 = catIcon.item.state07 = 1;
		orm.Update(row);
		window.Close();
	}
}
