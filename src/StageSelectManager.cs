/*
 * Registers itself with StageMapManager on Awake; SetNextStageReadyWindow needs stageIcon set, and
 * shows its stage index in readyWindow before opening it.
 */
using UnityEngine;

public class StageSelectManager : MonoBehaviour {
	public MessageWindow readyWindow;
	[HideInInspector]
	public StageIcon targetStageIcon;				// カメラを合わせるアイコン
	[HideInInspector]
	public StageIcon stageIcon;						// 選んだアイコン

	void Awake() {
		StageMapManager.stageSelectManager = this;
	}

	// 選んだステージの準備ウィンドウを開く
	public void SetNextStageReadyWindow() {
		readyWindow.text = stageIcon.stageIndex.ToString();
		readyWindow.Open();
	}
}
