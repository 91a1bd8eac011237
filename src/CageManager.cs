/*
 * Sets up the cage screen. On start it fills each dog icon from the player's saved dogs and then
 * shows the dog that is in the cage. Other code calls it to show a description, open a dog's
 * status or swap the caged dog.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The cage scene: its windows and the dog in the cage.
/// </summary>
public class CageManager : MonoBehaviour {
	public CatStatusWindow catStatusWindow;
	public CatSelectWindow catSelectWindow;
	public MessageWindow descriptionWindow;
	public CatManager catManager;					// ケージのわんこ
	public List<CatIcon> catIcons = new List<CatIcon>();	// わんこ1種に1つ(スキルウィンドウの分も)

	void Start() {
		SetCatIcons();
		catManager.ChangeCatCage();
	}

	// 各アイコンにプレイヤーの最初のそのわんこを入れる(いなければ鍵)
	private void SetCatIcons() {
		foreach (CatIcon icon in catIcons) {
			// userCatList is ordered by id, so an icon takes the oldest row with that dog number.
			Tbl_User_Item row = SaveData.instance.userCatList.Find(i => i.item_id == icon.catManager.catNo);
			icon.lockSprite.gameObject.SetActive(row == null);
			if (row == null) {
				continue;
			}
			icon.catManager.identityNo = row.state03;
			// The row stores size as a percent, so 80 becomes 0.8.
			icon.catManager.scale = row.scale / 100f;
			icon.useFlag = row.use_flag;
			icon.item = row;
			icon.mstCat = SaveData.instance.SearchCat(row.item_id);
		}
	}

	// 説明を表示する(buy: 購入ボタンも出す)
	public void DispCatOpenDescription(string text, bool buy) {
		descriptionWindow.text = text;
		// Either button may be unassigned; each one is shown only when buy is true.
		if (catSelectWindow.catBuyButton != null) {
			catSelectWindow.catBuyButton.gameObject.SetActive(buy);
		}
		if (catSelectWindow.diamondButton != null) {
			catSelectWindow.diamondButton.gameObject.SetActive(buy);
		}
		descriptionWindow.Open();
	}

	public void CatOpenCommunication(int catNo, int identityNo, int scalePercent) {
		catStatusWindow.Open(catNo, identityNo, scalePercent);
	}

	/// <summary>
	/// Puts that dog into the cage; false when it is there already.
	/// </summary>
	public bool ChangeCatAtlas(int catNo, int identityNo, float scale) {
		ORMAccess orm = SaveData.instance.oRMAccess;
		Tbl_User_Item current = orm.GetDataItemOne(ORMAccess.CategoryType.Cat, ORMAccess.UseFlagType.Cage1);
		if (current != null && current.item_id == catNo && current.state03 == identityNo) {
			return false;
		}
		// A dog the player does not own returns false, and the cage is left unchanged.
		Tbl_User_Item next = orm.GetDataItem(ORMAccess.CategoryType.Cat, catNo, identityNo);
		if (next == null) {
			return false;
		}
		// PutInCage first takes the cage flag off the previous row, and then ChangeCatCage rereads
		// the cage row to update the sprite.
		orm.PutInCage(next);
		catManager.ChangeCatCage();
		return true;
	}

	public bool CheckWindowOpen() {
		return catStatusWindow.catStatusWindow.openFlag || descriptionWindow.openFlag;
	}
}
