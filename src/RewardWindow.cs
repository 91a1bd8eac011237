using ObveZa.MonoBehaviour.WWW.Json;

public class RewardWindow : MessageWindow {
	// 報酬を渡したら一覧を閉じる
	public void RewardSuccess(JsonOperation jo) {
		Close();
	}
}
