/*
 * On click, posts the message to Twitter or LINE, choosing the app from a shop flag. If that app
 * is not installed, it shows a localized error window. A successful post calls back TweetSuccses,
 * which relays the result by SendMessage to a configured target and method.
 */
using UnityEngine;
using System.Collections.Generic;
using Cross.Android;
public class NormalTweetButton : MonoBehaviour {
	public UILabel textLabel;
	public UIInput input;
	public string text;
	public bool InputFlag = true;
	public MessageWindow errorWindow;
	public UILabel errorLabel;

	public GameObject target;
	public string methodName;

	public bool twitterOnly;

	public List<UISprite> socialIconList = new List<UISprite>();
	
	void Start () {
		if(InputFlag){
			input.value = text;
			textLabel.text = text;
		}
	}
	
	protected void OnClick () {
		if (!Application.isPlaying) return;
		
		// Twitter is chosen when the LINE flag is off or twitterOnly is set; with the flag on and
		// twitterOnly false, LINE is used.
		bool TwitterFlag = !DiamondShop.ResultSocialLineFlag || twitterOnly;
		if(TwitterFlag && !TwitterManager.IsExistApplication
		   || !TwitterFlag && !LineManager.IsExistApplication){
			errorLabel.text = !MainManager.instance.GetLanguageIsJapanese(false) ? "Not installed!" : "インストールしてないよ！";
			errorWindow.openFlag = true;
			return;
		}
		if(TwitterFlag){
			if(InputFlag){
				TwitterManager.Tweet(textLabel.text, gameObject, "TweetSuccses");
			}
			else{
				TwitterManager.Tweet(text, gameObject, "TweetSuccses");
			}
		}
		else{
			if(InputFlag){
				LineManager.SendMessage(textLabel.text, gameObject, "TweetSuccses");
			}
			else{
				LineManager.SendMessage(text, gameObject, "TweetSuccses");
			}
		}
	}
	
	public void OnClickExecute()
	{ OnClick(); }
	
	/// <summary>
	/// Both posting calls name this method as their callback, so renaming it breaks success
	/// handling.
	/// </summary>
	void TweetSuccses()
	{
		if(target != null && methodName != string.Empty)
			target.SendMessage (methodName);
	}
}
