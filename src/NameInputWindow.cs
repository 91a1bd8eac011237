using UnityEngine;

/// <summary>
/// The name window: shows the saved name, and its OK button saves the one typed.
/// </summary>
public class NameInputWindow : MessageWindow {
	public UIInput input;

	// 開くたびに保存された名前を入れる
	void OnEnable() {
		input.value = SaveData.instance.data.userName;
	}

	// OKボタン: 空の名前では閉じない
	public void SaveName() {
		string typed = input.value.Trim();
		if (typed.Length == 0) {
			return;
		}
		SaveData.instance.data.userName = typed;
		SaveData.instance.Save();
		Close();
	}
}
