using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage's goals and its time gauge.
/// </summary>
public class StageModeManager : MonoBehaviour {
	public List<int> colorRestTotals = new List<int>();	// 消す色ごとの残り
	public int scoreStar1;
	public TimeGauge timeGauge;
	public bool pause;									// 時間を止める

	void Awake() {
		if (timeGauge != null) {
			timeGauge.stageModeManager = this;
		}
	}

	public bool TimeGaugeStop() {
		return pause;
	}
}
