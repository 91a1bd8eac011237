/*
 * On click, shares the preset text, URL and image path through the social plugin. It then sends a
 * user-action record to the game server with the device ID, diamond and coin counts, and the star
 * total for normal mode.
 */
using UnityEngine;
using Cross.Android;

public class ScreenShotShareButton : MonoBehaviour {
	public string text = string.Empty;
	public string url = string.Empty;
	public string textureUrl = string.Empty;
	
	void OnClick ()
	{
		SocialConnector.Share(text, url, textureUrl);
		
		// The category and app version are fixed strings, and no callbacks are passed, so the
		// response is not used here.
		ObveZa.MonoBehaviour.WWW.Json.JsonOperation json =
			ObveZa.MonoBehaviour.WWW.Json.JsonManager.Create("http://api.game-server.example:8080/DogLifeWeb/rest/history/insertUserAction", 
			                                                    "device_id", Global.deviceId, 
			                                                    "user_state01", SaveData.instance.data.diamondPoint.ToString(), 
			                                                    "user_state02", SaveData.instance.data.coinNum.ToString(), 
			                                                    "user_state03", WorldManager.getStageStarsNum(WorldManager.Mode.Normal).ToString(), 
			                                                    "action_category", "105", 
			                                                    "app_ver", "1");
		json.Start();
	}
}
