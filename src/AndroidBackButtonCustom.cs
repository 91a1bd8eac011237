/*
 * Handles the Android back button by moving between scenes according to the loaded scene name.
 * Ranking and Cage go back to stage select, and stage select goes back to the title. The three
 * static ranking flags are set elsewhere, and while any of them is true the press is ignored on
 * stage select.
 */
using UnityEngine;
using Cross;
using Cross.Android;
using Cross.Android.Analytics;

/// <summary>
/// 
/// Custom型バックボタン
/// 
/// </summary>
public class AndroidBackButtonCustom : AndroidBackButton
{
	
	public static bool EventRankingFlag = false;
	public static bool WeeklyEventRankingFlag = false;
	public static bool NormalRankingFlag = false;
	
	protected override void Execute () {
		ModeBack();
	}

	public static void ModeBack() {

		// While the ad button's animation runs, the back press is ignored.
		if(UnityAdsButton.AnimationFlag) {
			return ;
		}

		string levelName = Application.loadedLevelName;
		if (null == levelName)
			return;
		
		switch (levelName)
		{
		case "Ranking":
			{
				SceneManager2.instance.Load( "StageSelect000" ) ;
			}
			break;
		case "StageSelect000":
			{
				if (EventRankingFlag || NormalRankingFlag || WeeklyEventRankingFlag) {
					// Do nothing
				}
				else {

					AnalyticsManager.SendEvent("StageSelect", "Click", "StageSelect_Title");

					SceneManager2.instance.Load("Title");
				}
			}
			break;
		case "Cage":
			{
				if (VisitManager.VisitMode) {
					return ;
				}
				AnalyticsManager.SendEvent("Cage", "Click", "Cage_StageSelect");
				MainManager.instance.PlaySpecialAd(AdSetting.ScreenSwitchingInterstitical);
				SceneManager2.instance.Load( "StageSelect000" ) ;
			}
			break;
		}
	}

}
