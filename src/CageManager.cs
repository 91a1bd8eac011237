using UnityEngine;

/// <summary>
/// The cage scene: its windows and the dog in the cage.
/// </summary>
public class CageManager : MonoBehaviour {
	public CatStatusWindow catStatusWindow;
	public CatSelectWindow catSelectWindow;
	public MessageWindow descriptionWindow;

	// 説明を表示する(buy: 購入ボタンも出す)
	public void DispCatOpenDescription(string text, bool buy) {
		descriptionWindow.text = text;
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
		Tbl_User_Item next = orm.GetDataItem(ORMAccess.CategoryType.Cat, catNo, identityNo);
		if (next == null) {
			return false;
		}
		if (current != null) {
			current.use_flag = (int)ORMAccess.UseFlagType.None;
			orm.Update(current);
		}
		next.use_flag = (int)ORMAccess.UseFlagType.Cage1;
		orm.Update(next);
		return true;
	}

	public bool CheckWindowOpen() {
		return catStatusWindow.catStatusWindow.openFlag || descriptionWindow.openFlag;
	}
}
