/*
 * Runs a rewarded video ad through APUnityPlugin with a single static instance. Start initializes
 * the plugin with the Android app key, and the success callback prepares an ad and sets isSuccess.
 * Update then waits a fixed number of frames and loads a trigger once. That callback stores the
 * trigger key and creative id and sets isTrigger, and together with isSuccess this makes IsPlay
 * true. VideoPlay passes the stored values and the caller's user id to the plugin and reports the
 * outcome through the stored callback. On success it prepares the next ad.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AppliPromotionPlayCustom : MonoBehaviour {

	public static AppliPromotionPlayCustom Instance;

	[SerializeField]
	private string androidVideoAppKey = string.Empty;
	[SerializeField]
	private string androidVideoAdSecretKey = string.Empty;
	[SerializeField]
	private string androidVideoAdTriggerKey = string.Empty;
	[SerializeField]
	private string iOSVideoAppKey = string.Empty;
	[SerializeField]
	private string iOSVideoAdSecretKey = string.Empty;
	[SerializeField]
	private string iOSVideoAdTriggerKey = string.Empty;

	#region PrivateField

	private string errorMsg = string.Empty;
	private Action<bool> result;
	private bool isSuccess = false;
	private bool isTrigger = false; 
	private bool trigger = false;
	private string imageUrl = string.Empty;
	private string triggerKey = string.Empty;
	private string creativeId = string.Empty;

	#endregion
	
	// Use this for initialization
	void Start () {
		// A second copy removes only this component, not its GameObject, and stops before any
		// plugin setup.
		if( Instance == null ) {
			Instance = this ;
		} else {
			Destroy( this ) ;
			return ;
		}
		
		// 日本語設定の時だけアプリプロモポップアップ入れる
		if(Utility.Japanese == false)
			return ;

		APUnityPluginSetting setting = new APUnityPluginSetting();
		setting.setParam(APUnityPluginSetting.AndroidVideoAdAppKey, androidVideoAppKey);
		setting.setParam(APUnityPluginSetting.callbackInitVideoAdObject, name);

		APUnityPlugin.InitVideoAdd(
			setting,
			InitVideoAdSuccess,
			InitVideoAdFailure
			) ;

		// Update and Trigger do nothing until the success callback sets isSuccess.
		this.isSuccess = false;
	}
	
	/// <summary>
	/// 
	/// 初期化成功時のコールバック関数
	/// 
	/// </summary>
	private void InitVideoAdSuccess()
	{
		Debug.Log("Success InitVideoAdCallback On Unity");
		APUnityPlugin.PrepareAd();
		this.isSuccess = true;
	}
	
	/// <summary>
	/// 
	/// 初期化失敗時のコールバック関数
	/// 
	/// </summary>
	/// <param name='error'>
	/// Error.
	/// </param>
	private void InitVideoAdFailure(string error)
	{
		this.errorMsg = error;
		Debug.Log("Fail InitVideoAdCallback On Unity. msg => " + error);
	}
	
	// Update is called once per frame
	void Update () {
		// The trigger load happens at most once: trigger stays true after the first attempt, so
		// Update never counts again, even if the load fails.
		if (!isSuccess || trigger)
		{
			return;
		}

		frame++;

		// frame grows by one per Update, so with waitFrame at 30 the trigger loads on the 30th
		// Update after initialization succeeds, however long those frames take.
		if(frame >= waitFrame)
		{
			trigger = true;
			this.Trigger();
		}
	}

	private const float waitFrame = 30f;
	private float frame = 0f;

	/// <summary>
	/// 
	/// トリガー設置する
	/// 
	/// </summary>
	private void Trigger()
	{
		if(!isSuccess)
		{
			return ;
		}
		
		// 家に帰ると、設置されないことがある。
		isTrigger = false;
		
		// isTrigger was cleared just above, so IsPlay stays false from here until
		// LoadTriggerSuccess sets it again.
		APUnityPluginSetting setting = new APUnityPluginSetting();
		setting.setParam(APUnityPluginSetting.AndroidVideoAdTriggerKey, androidVideoAdTriggerKey);
		setting.setParam(APUnityPluginSetting.callbackLoadTriggerObject, name);
		APUnityPlugin.LoadTrigger(setting, LoadTriggerSuccess, LoadTriggerFailure);
	}
	
	/// <summary>
	/// 
	/// トリガー成功時のコールバック関数
	/// 
	/// </summary>
	/// <param name='responseText'>
	/// Response text.
	/// </param>
	private void LoadTriggerSuccess(string responseText)
	{
		// All three values that VideoPlay later sends are read from the parsed response, and
		// isTrigger is set only after they are stored.
		Dictionary<String, string> dic = APUnityPlugin.parseObjectToDictionary( responseText );
		imageUrl = APUnityPlugin.getTriggerUrl( dic );
		triggerKey = APUnityPlugin.getTriggerKey( dic );
		creativeId = APUnityPlugin.getCreativeId( dic );

		isTrigger = true;

	}
	
	/// <summary>
	/// 
	/// トリガー失敗時のコールバック関数
	/// 
	/// </summary>
	/// <param name='error'>
	/// Error.
	/// </param>
	private void LoadTriggerFailure(string error)
	{
		Debug.Log("Fail LoadTriggerCallback On Unity. msg => " + error);
	}
	
	/// <summary>
	/// True only when the instance exists, initialization has succeeded and a trigger has loaded.
	/// </summary>
	public static bool IsPlay
	{
		get
		{
			if ( Instance == null ) {
				return false ;
			}

			return ( Instance.isSuccess && Instance.isTrigger ) ;
		}
	}
	
	/// <summary>
	/// 
	/// トリガーポイントでの表示指示
	/// インタースティシャルまたはトリガー型
	/// 
	/// </summary>
	/// <param name='result'>
	/// Result.
	/// </param>
	public static void VideoPlay(Action<bool> result, string userId) {

		// When no ad is ready, the call returns and the callback is never invoked.
		if( !IsPlay ) {
			return ;
		}

		// A null callback keeps the one stored by an earlier call, and that callback then receives
		// this play's result.
		if(result != null)
			Instance.result = result;

		
		APUnityPluginSetting setting = new APUnityPluginSetting();
		setting.setParam(APUnityPluginSetting.AndroidVideoAdTriggerKey, Instance.triggerKey);
		setting.setParam(APUnityPluginSetting.AndroidVideoAdCreativeId, Instance.creativeId);
		setting.setParam(APUnityPluginSetting.AndroidVideoAdUserId, userId);
		setting.setParam(APUnityPluginSetting.AndroidVideoAdSecretKey, Instance.androidVideoAdSecretKey);
		setting.setParam(APUnityPluginSetting.callbackOnTriggerClickObject, Instance.name);
		setting.setParam(APUnityPluginSetting.isReceiveEndcardEventNotification, true);

		APUnityPlugin.OnTriggerClick(
				setting,
				Instance.VideoAdPlaySuccess,
                Instance.VideoAdPlayFailure,
                Instance.VideoAdEndcardClose,
                Instance.VideoAdEndcardFailure);


	}

	private void VideoAdPlaySuccess(string responseText)
	{
		
		//動画広告視聴完了時のコールバック引数はレスポンス情報（JSON形式）が渡ってきます。
		Dictionary<String, string> dic = APUnityPlugin.parseObjectToDictionary( responseText );
		
		//報酬量の取得
		string rewardAmount = string.Empty;
		// TryGetValue sets the string to null when the key is missing, and the log concatenation
		// prints null as empty.
		dic.TryGetValue("RewardAmount", out rewardAmount);
		
		//報酬単位の取得
		string rewardUnit = string.Empty;
		dic.TryGetValue("RewardUnit", out rewardUnit);

		string userId = string.Empty;
		dic.TryGetValue("USERID", out userId);
		
		Debug.Log("報酬量は" + rewardAmount + "\r\n" + "報酬単位は" + rewardUnit + "\r\n" + "ユーザ名は" + userId);

		// The caller learns of the success before the next ad is prepared.
		if(result != null)
			result(true);
		
		//次の広告の準備
		APUnityPlugin.PrepareAd();
	}

	private void VideoAdPlayFailure(string error)
	{
		Debug.Log("Fail VideoAdPlayFailure On Unity. msg => " + error);
		
		if(result != null)
			result(false);

	}
	/// <summary>
	/// Closing the endcard or a failure to close it is only logged, and the stored callback is left
	/// untouched.
	/// </summary>
	private void VideoAdEndcardClose()
	{
		Debug.Log("エンドカードを閉じました。");
	}
	private void VideoAdEndcardFailure(string error)
	{
		Debug.Log ("Endcard close is failure." + error);
	}
}
