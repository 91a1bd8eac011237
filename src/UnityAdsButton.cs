/*
 * Runs a button that offers video-ad rewards, plus a heart meter that shows progress toward a
 * reward. Clicking asks the main play button to show, and its success callback increments a saved
 * counter and posts it as a JSON request along with other save data. Each frame, Update sets
 * whether the button is visible, animates the loading window's dots until its timer runs out, and
 * eases the heart fill toward the counter divided by its maximum. When the displayed fill reaches
 * 1, GetItem resets the counter and grants the configured item.
 */
using UnityEngine;
using System;

public class UnityAdsButton : MonoBehaviour {
	
	/// <summary>
	/// Fill step applied each frame, so going from empty to full takes 120 frames.
	/// </summary>
	private const float HeartSpeed = 1.0f/10.0f/12.0f;
	private const int LoadPointMax = 3;
	private const int LoadPointFrame = 20;

	[SerializeField]
	private BuyDiamondWindow.Category category = BuyDiamondWindow.Category.LifeUp;
	[SerializeField]
	private int itemNum = 1;

	[SerializeField]
	private GameObject buttonObject;
	[SerializeField]
	private MessageWindow loadWindow;
	[SerializeField]
	private MessageWindow getItemWindow;
	[SerializeField]
	private UISprite getItemSprite;
	[SerializeField]
	private MessageWindow infoWindow;
	[SerializeField]
	private UISprite heartSprite;
	[SerializeField]
	private UILabel infoLabel;
	[SerializeField]
	private UILabel restNumLabel;
	private float heartPercent;
	private float heartDispPercent;
	/// <summary>
	/// Static, so every instance shares it and Start resets it. It is true only while the meter
	/// animates with the counter at or above the maximum, and it drives animationFilter.
	/// </summary>
	public static bool AnimationFlag;
	[SerializeField]
	private GameObject animationFilter;
	private int loadCount;
	private float loadWindowTime;
	private bool adColonyShow;
	private System.Action checkSuccess;
	private bool unityAds;
	
	void Start()
	{
		AnimationFlag = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Runs a queued callback once on the next frame, then clears it so it does not repeat.
		if( checkSuccess != null ){
			checkSuccess();
			checkSuccess = null;
		}
		if( buttonObject != null ){
			buttonObject.SetActive( DiamondShop.UnityAdsActive && MainManager.GetPlayButtonActive( PlayButton.SpotType.Life ) );
			// Checked after the general rule, so the button stays hidden in this scene whatever
			// the flags say.
			if(Application.loadedLevelName=="Cage"){
				buttonObject.SetActive(false);
			}
		}
		
		if( loadWindow != null && loadWindow.gameObject.activeSelf ){
			loadWindow.text="Loading";
			// The dot count is loadCount/20+1. Frames 0–19 show one dot, 20–39 show two and 40–59
			// show three, then loadCount wraps to 0 at 60.
			for( int i=0;i<loadCount/LoadPointFrame+1;i++ ){
				loadWindow.text += ".";
			}
			loadCount ++;
			if( loadCount >= LoadPointFrame*LoadPointMax ){
				loadCount = 0;
			}
			// The window closes itself once its countdown reaches zero, and the time is clamped so
			// it stays at zero.
			loadWindowTime -= Time.deltaTime;
			if( loadWindowTime <= 0 ){
				loadWindowTime = 0;
				loadWindow.gameObject.SetActive(false);
			}
		}
		
		if( heartSprite != null && heartSprite.gameObject.activeInHierarchy ){
			heartPercent = (float)SaveData.instance.data.unityAdsHeartNum/(float)DiamondShop.UnityAdsHeartMaxNum;
			bool makeAnimation = false;
			// The display moves toward the target by HeartSpeed each frame and is clamped so it
			// never overshoots. For example, moving from 0 to a target of 1/3 takes about 40
			// frames.
			if( heartDispPercent < heartPercent ){
				makeAnimation = true;
				heartDispPercent += HeartSpeed;
				if( heartDispPercent >= heartPercent ){
					heartDispPercent = heartPercent;
				}
			}else if( heartDispPercent > heartPercent ){
				makeAnimation = true;
				heartDispPercent -= HeartSpeed;
				if( heartDispPercent <= heartPercent ){
					heartDispPercent = heartPercent;
				}
			}
			// The reward fires when the displayed fill reaches 1, not the saved count, so it waits
			// for the animation to finish. Both values reset to 0 so the meter restarts empty.
			if( heartDispPercent >= 1 ){
				makeAnimation = false;
				heartDispPercent = 0;
				heartPercent = 0;
				GetItem();
			}
			heartSprite.fillAmount = heartDispPercent;
			
			if( infoLabel != null ){
				infoLabel.text = MainManager.Japanese() ? "動画を見てライフをゲットしちゃおう！" : 
					"Watch videos to recover hearts!";
			}
			
			if( restNumLabel != null ){
				int remainNum = DiamondShop.UnityAdsHeartMaxNum - SaveData.instance.data.unityAdsHeartNum;
				if( remainNum > 0 ){
					restNumLabel.text = MainManager.Japanese() ? "あと"+remainNum+"回でライフ1つゲット！" : 
						remainNum + " more videos.";
				}else{
					restNumLabel.text = MainManager.Japanese() ? "満タン！": 
						"Complete!";
				}
			}
			
			if( makeAnimation == true && SaveData.instance.data.unityAdsHeartNum >= DiamondShop.UnityAdsHeartMaxNum ){
				AnimationFlag = true;
			}else{
				AnimationFlag = false;
			}
			
			if( animationFilter != null ){
				animationFilter.SetActive( AnimationFlag );
			}
		}
	}
	
	void OnClick()
	{
		Show();
	}
	
	void Show()
	{
		// Does nothing unless the main play button exists and is active in the hierarchy.
		if( MainManager.instance == null ||
		   MainManager.instance.playButton == null || 
		   MainManager.instance.playButton.gameObject.activeInHierarchy == false ){
			return;
		}
		
		// SuccessPlayButton is passed as the callback, so the counter advances when the play
		// button reports success.
		MainManager.instance.playButton.SetShow(SuccessPlayButton,1);
	}
	
	void UnityAdsPlay()
	{
	}
	
	void GetItem()
	{
		// Ads are switched off here, so the next Update hides the button.
		SaveData.instance.data.unityAdsHeartNum = 0;
		DiamondShop.UnityAdsActive = false;
		BuyDiamondWindow.GetItem( category, 0, itemNum, 0, true );
		
		if( getItemWindow != null && getItemSprite != null ){
			BuyDiamondWindow.SetSpriteName( getItemSprite, category, 0 );
			getItemWindow.openFlag = true;
		}
		AnimationFlag = false;
		infoWindow.openFlag = false;
	}
	
	void SendActionCategoryHistory( string actionCategory ){
		// The counter is incremented before the request is built, so the request reports the new
		// count. user_state02 likewise sends the daily value plus one.
		SaveData.instance.data.unityAdsHeartNum ++;
		ObveZa.MonoBehaviour.WWW.Json.JsonOperation json = ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("https://app6.example:8080/DogLifeWeb/rest/history/insertUserAction",new string[]{
			"device_id",Global.deviceId,
			"action_state01",DiamondShop.UnityAdsHeartMaxNum.ToString(),
			"action_state02",SaveData.instance.data.unityAdsHeartNum.ToString(),
			"action_state03",SaveData.instance.data.chancePoint.ToString(),
			"user_state01",DiamondShop.UnityAdsDailyDispNum.ToString(),
			"user_state02",(SaveData.instance.data.unityAdsDaily+1).ToString(),
			"user_state03",SaveData.instance.data.diamondPoint.ToString(),
			"action_category",actionCategory,
			"app_ver","1"
		});
		json.Start();
	}
	
	public void onAppLovinEventReceived(string ev) {
	}
	
	void OnVideoFinished(bool ad_was_shown){
		GetAdColony(ad_was_shown);
	}
	void OnV4VCResult(bool ad_was_shown, string name, int amount){
		GetAdColony(ad_was_shown);
	}
	
    void GetAdColony(bool ad_was_shown){
	}
	
	void SuccessPlayButton(){
		SendActionCategoryHistory( "111" );
	}
}
