/*
 * Counts down a time limit from maxTime and shows it as a gauge and a whole-second label. Update
 * lowers restTime by speed per second unless stop is set, stageModeManager is missing or it
 * reports the gauge as stopped. It also plays a countdown sound at five seconds, fades the
 * added-time label and eases the gauge's scale. AddTime raises restTime and shows '+n'.
 */
using UnityEngine;

using Cross;

public class TimeGauge : MonoBehaviour {

	[HideInInspector]
	public StageModeManager stageModeManager ;

	[HideInInspector]
	public float restTime ;
	public float maxTime = 100 ;		// 最大リミット
	public float speed = 0.01f ;		// 減らしていくスピード
	public bool stop ;					// 減るのをとめるために主に実装

	public GameObject timeLogoPrefab ;
	public GameObject timeGaugePrefab ;
	private Vector3 timeGaugeDefScl ;

	// 時間の背景
	public GameObject bgPrefab ;

	// 時間を追加出来た時のラベル
	public UILabel addTimeLabel ;

	private float addTimeLabelAlpha = 0 ;	// アルファ値
	public float labelFadeSpeed = 0.5f ;	// 時間表示ラベルがフェードアウトするスピード
	private float addTime = 0 ;				// 追加出来た時間
	private Vector3 gaugeScl ;
	private bool addTimeFlag ;

	// 残り時間
	public UILabel restTimeLabel ;

	private void Awake() {

		timeGaugeDefScl = timeGaugePrefab.transform.localScale ;

	}

	private void OnEnable() {
		Init() ;
	}

	/// <summary>
	/// OnEnable calls this, so re-enabling the gauge refills it to maxTime.
	/// </summary>
	public void Init() {
		restTime = maxTime ;
	}

	private void Start() {
	}

	// Update is called once per frame
	void Update () {

		float restTimePre ;
		restTimePre = restTime ;

		// stopを使って、更新をとめる
		if(stop == false)
			if(stageModeManager != null)
				if(stageModeManager.TimeGaugeStop() == false)
					restTime -= speed * Time.smoothDeltaTime ;

		if(restTime < 0)
			restTime = 0 ;
		if(restTime > maxTime)
			restTime = maxTime ;

		// The sound plays only when the time crosses 5 from above, so adding time back above 5
		// lets it play again.
		if(restTimePre > 5 && restTime <= 5)
			MainManager.instance.PlaySound( MainManager.SoundType.TimeCountDown, true ) ;

		// アルファ値を求める
		if(addTimeLabelAlpha > 0) {
			addTimeLabelAlpha -= labelFadeSpeed * Time.deltaTime ;
			addTimeLabel.color = new Color(1, 1, 1, addTimeLabelAlpha) ;
		} else {
			addTimeLabelAlpha = 0 ;
			addTimeLabel.text = string.Empty ;
			addTime = 0 ;
		}

		// ゲージのスケール
		gaugeScl = timeGaugePrefab.transform.localScale ;
		float maxScl ;
		// Example: default x scale 2, restTime 50 and maxTime 100 give 2 × 50.01 / 100 = 1.0002;
		// at restTime 0 the target is 0.0002, so the width never reaches zero.
		maxScl = (timeGaugeDefScl.x * (restTime + 0.01f)) / maxTime ;
		// Each pass closes 10% of the gap per 1/60 s of frame time: at 60 fps the loop runs once,
		// at 30 fps twice.
		for(int i=0; i<Time.smoothDeltaTime * 60; ++i)
			gaugeScl.x += (maxScl - gaugeScl.x) * 0.1f ;
		timeGaugePrefab.transform.localScale = gaugeScl ;

		// Ceil shows 4.2 seconds as 5, so the label reads 0 only when no time is left.
		restTimeLabel.text = string.Empty + (int)Mathf.Ceil(restTime) ;

	}

	// 時間を加える
	public void AddTime(float time, bool continueFlag) {

		if( !addTimeFlag && !continueFlag ) {
			return ;
		}

		// 1秒以上上がったときはラベルやエフェクトなどを表示する
		if(time >= 1) {
			addTime = time ;
			restTime += time ;
			if(addTimeLabel != null) {
				addTimeLabel.text = "+" + ((int)addTime).ToString() ;
				addTimeLabel.color = new Color(1, 1, 1, addTimeLabelAlpha) ;
			}
			addTimeLabelAlpha = 1.0f ;
		}

	}
}
