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
		catIcon.item.state07 = 1;
		SaveData.instance.oRMAccess.Update(catIcon.item);
		window.Close();
	}
}
