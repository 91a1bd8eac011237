/*
 * Shows one rewarded app offer and credits diamonds when the server confirms an install reward.
 * GoMarket opens the store page, closes the offer window and logs the action. GetReword posts the
 * device id and package name. On success, the JsonOperation overload of RewordSuccess picks
 * message text by push_type, adds diamonds, opens the message window, notifies the reward window
 * and logs the result. The int overload does the same from passed values but does not notify the
 * reward window, and both overloads end in SetRewardCount.
 */
using UnityEngine;
using ObveZa.MonoBehaviour.WWW.Json;
using Cross.Android;

public class RewardBox : MonoBehaviour {
	/// <summary>
	/// PlayerPrefs key holding the running count of granted rewards.
	/// </summary>
	private string RewardCountKey = "RewardCount";
    private const string GetRewordListURL = "http://203.0.113.10:8080/RewardService/rest/user/submit_reward";
    public const string PostPackageName = "package_name";
    public const string PackageName = "com.obveza.doglife";

	public UILabel name; //アプリ名
	public UILabel description;
	public UILabel install_Data;
	public UILabel buttonTitle;
	public UILabel rewardNumLabel;
	public UILabel rewardTitleLabel;

	public string icon_URL;
	public string market_URL;
	public string package_name;//パッケージネーム
	public int push_type;
	public int app_id;
	public TouchMessage touchMessage;
	public string url;
	public MeshRenderer renderer;
	public RewardWindow rewardWindow;
	public MessageWindow window;
	private JsonOperation operation;

	//報酬渡したときに表示するやつ
	public UILabel massageWindowTitle;
	public UILabel massageWindowLabel;
	public UISprite massageWindowSprite;
	public MessageWindow massageWindow;

	/// <summary>
	/// These are parallel arrays indexed by push_type - 1, so index 0 serves type 1 and index 1
	/// serves type 2. The amounts shown match the 3 and 5 diamonds added in the switch.
	/// </summary>
	public static readonly string[] RewardTitle_jp = { "ダイヤ", "ダイヤ" };
	public static readonly string[] RewardLabel_jp = { "3", "5" };

	public static readonly string[] RewardTitle_en = { "Diamond", "Diamond" };
	public static readonly string[] RewardLabel_en = { "3", "5" };

	public static readonly string[] MessageTitle_jp = { "インストール\nありがとうございました", "インストール\nありがとうございました" };
	public static readonly string[] MessageLabel_jp = { "ダイヤを3つプレゼント", "ダイヤを5つプレゼント" };

	public static readonly string[] MessageTitle_en = { "Thankyou Install", "Thankyou Install" };
	public static readonly string[] MessageLabel_en = { "Presents three Diamond", "Presents five Diamond" };

	public static readonly string[] MessageSpriteName = { "diamond", "diamond" };

	public void GoMarket()
	{
		Application.OpenURL(market_URL);
		window.Close();
		// The string array alternates field names and values: device id, app id, category and app
		// version.
		var operation = JsonManager.Create ("http://app6.doglife.example:8080/DogLifeWeb/rest/history/insertUserAction", new string[] { "device_id", Global.deviceId, "action_state01", app_id.ToString(), "action_category", "10000", "app_ver", "1" });
		operation.Start ();
	}

	public void GetReword()
    {
        string id = Cross.Android.UserData.DeviceId;
        // The operation is kept in a field and reports back through RewordSuccess or RewordFailed.
        this.operation = JsonManager.Create(GetRewordListURL, RewordSuccess, RewordFailed, null, new string[] { "device_id", id, PostPackageName, package_name });
        this.operation.Start();
	}
	public void RewordSuccess(JsonOperation jo)
	{
		// push_type must be 1 or 2, because these lookups index two-entry arrays at push_type - 1
		// before the switch runs.
		massageWindowTitle.text = (MainManager.instance.GetLanguageIsJapanese() == false) ? MessageTitle_en[push_type - 1] : MessageTitle_jp[push_type - 1];
		massageWindowLabel.text = (MainManager.instance.GetLanguageIsJapanese() == false) ? MessageLabel_en[push_type - 1] : MessageLabel_jp[push_type - 1];
		massageWindowSprite.spriteName = MessageSpriteName[push_type - 1];
		switch (push_type)
		{
			case 1:
				SaveData.instance.data.diamondPoint += 3;
				break;
			case 2:
				SaveData.instance.data.diamondPoint += 5;
				break;
			default:
				break;
		}
		massageWindow.Open();
		rewardWindow.RewardSuccess(null);
		var operation2 = JsonManager.Create ("http://app6.doglife.example:8080/DogLifeWeb/rest/history/insertUserAction", new string[] { "device_id", Global.deviceId, "action_state01", app_id.ToString(), "action_category", "10001", "app_ver", "1" });
		operation2.Start ();
		SetRewardCount ();
	}

	void SetRewardCount(){
		// Reads the stored count with a default of 0, adds one and writes it back. A first reward
		// stores 1, which is read again and sent to the server.
		PlayerPrefs.SetInt(RewardCountKey, PlayerPrefs.GetInt(RewardCountKey,0)+1);
		var operation = JsonManager.Create ("http://app6.doglife.example:8080/DogLifeWeb/rest/user/updateUserStatus", new string[] { "country_code", Global.country, "device_id", Global.deviceId, "user_state06", PlayerPrefs.GetInt(RewardCountKey,0).ToString() });
		operation.Start ();
	}
	public void RewordSuccess(int push_type,int app_id)
	{
		// Here the language follows the country code, so any value other than JP gets English
		// text. push_type and app_id are the parameters, not the fields.
		massageWindowTitle.text = (Global.country != "JP") ? MessageTitle_en[push_type - 1] : MessageTitle_jp[push_type - 1];
		massageWindowLabel.text = (Global.country != "JP") ? MessageLabel_en[push_type - 1] : MessageLabel_jp[push_type - 1];
		massageWindowSprite.spriteName = MessageSpriteName[push_type - 1];
		switch (push_type)
		{
		case 1:
			SaveData.instance.data.diamondPoint += 3;
			break;
		case 2:
			SaveData.instance.data.diamondPoint += 5;
			break;
		default:
			break;
		}
		massageWindow.Open();
		var operation = JsonManager.Create ("http://app6.doglife.example:8080/DogLifeWeb/rest/history/insertUserAction", new string[] { "device_id", Global.deviceId, "action_state01", app_id.ToString(), "action_category", "10001", "app_ver", "1" });
		operation.Start ();
		SetRewardCount ();
	}

	public void RewordFailed(JsonOperation jo)
    {

    }
}
