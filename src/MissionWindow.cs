/*
 * Builds a list of stage goals in a message window when a stage opens, then hides it after a short
 * delay. Open reads counters from the block manager and stage mode manager and adds one localized
 * line for each goal that applies. It sets the boss label separately and opens the window only if
 * some goal text was added. Update advances a timer every frame, Open resets that timer, and
 * Update clears the window's open flag once the timer reaches the close time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッションウィンドウ
/// </summary>
public class MissionWindow : MonoBehaviour
{
	/// <summary>
	/// Seconds the window stays open; with 2, Update clears the flag on the first frame at or past
	/// two seconds after Open.
	/// </summary>
	private const float closeTime = 2;				// クローズまで時間
	public MessageWindow window;					// メッセージ
	public BlockManager blockManager;
	public StageModeManager stageModeManager;
	public UILabel bossLabel;
	private float timer;							// 時間

	/// <summary>
	/// Stages where the goals stay hidden while the saved star list has fewer entries than the
	/// stage number.
	/// </summary>
	private readonly List<int> TutorialStageList = new List<int>() { 01, 02, 03, 04, 05, 06, 07, 08, 10, 15, 37, 320, 346 };

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
	}


	/// <summary>
	/// Open this instance.
	/// </summary>
	public void Open()
	{
		//エンドレスイベント中ならミッション表示なし
		if (StageData.EndlessEventFlag) return;

		int stage = WorldManager.GetStageNumber();

		// Example: on stage 5 with three saved star entries, 5 > 3, so Open returns and no goals
		// are shown. With five or more entries the goals appear, and stages outside the list never
		// return here.
		for (int i = 0, j = TutorialStageList.Count; i < j; i++) {
			if (TutorialStageList[i] == stage && TutorialStageList[i] > SaveData.instance.data.stageStars.Count) return;
		}

		// パネル
		if (blockManager.plateTotal > 0)
		{
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's break the panel" : "★パネルを壊しましょう";
		}

		// 落下クリアブロック
		if (blockManager.clearBlockExist > 0)
		{
			// The newline goes in only when text already exists, so each goal after the first
			// starts on its own line.
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's drop the dog food" : "★わんこの餌を落としましょう";
		}

		// 敵
		if (blockManager.enemyTotal > 0)
		{
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's defeat the enemy" : "★敵を倒しましょう";
		}
		// 花
		if (blockManager.flowerNeed > 0)
		{
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's bloom flowers" : "★花を咲かせましょう";
		}
		// リボン
		if (blockManager.ribbonTotal > 0)
		{
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's break the collar" : "★首輪を外しましょう";
		}

		// ループパネル
		if (blockManager.loopPlateTotal > 0)
		{
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's break the loop panel" : "★ループパネルを壊しましょう";
		}

		// 指定の色を消しましょう
		int sum = 0;
		// The remaining counts for each color are summed; {0, 2, 1} gives 3, so this one goal line
		// appears however many colors are required.
		for(var i = 0; i < stageModeManager.colorRestTotals.Count;++i){
			sum += stageModeManager.colorRestTotals[i];
		}
		if (sum > 0)
		{
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's turn off the color specified" : "★指定の色を消しましょう";
		}


		// スコアを貯めましょう
		if (stageModeManager.scoreStar1 > 0)
		{
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "★Let's accumulate score" : "★スコアを貯めましょう";
		}




		if (stageModeManager.timeGauge.maxTime > 0)
		{
			if (string.IsNullOrEmpty(window.text) == false)
			{
				window.text += "\n";
			}
			window.text += (MainManager.instance.GetLanguageIsJapanese() == false) ? "[FF0000]★Let's clear the mission in time" : "[FF0000]★時間内にミッションをクリアしましょう";
		}


		// ボス
		if (blockManager.bossFlag == true)
		{
			// The boss notice uses its own label and is not part of the text check below, so a
			// boss alone does not open the window.
			bossLabel.text = (MainManager.instance.GetLanguageIsJapanese() == false) ? "!Boss appearance!" : "!ボス出現!";
		}
		else
		{
			bossLabel.text = "";
		}


		if (string.IsNullOrEmpty(window.text) == false)
		{
			// Resetting here starts the close countdown from this open.
			timer = 0;
			window.Open();
		}
	}

	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		timer += Time.deltaTime;
		if (window.openFlag == true)
		{
			if (timer >= closeTime)
			{
				window.openFlag = false;
			}
		}
	}
}
