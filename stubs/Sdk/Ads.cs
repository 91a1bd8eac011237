// Stand-ins for the ad and measurement SDKs: the app-promotion video network (APUnityPlugin),
// the video reward network (AdstirVideoReward), install measurement (MATBinding) and the push
// service (GrowthPushComponent). No ad is fetched or shown; each answers from what it was given.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class APUnityPluginSetting {
	public const string AndroidVideoAdAppKey = "androidVideoAdAppKey";
	public const string AndroidVideoAdSecretKey = "androidVideoAdSecretKey";
	public const string AndroidVideoAdTriggerKey = "androidVideoAdTriggerKey";
	public const string AndroidVideoAdCreativeId = "androidVideoAdCreativeId";
	public const string AndroidVideoAdUserId = "androidVideoAdUserId";
	public const string callbackInitVideoAdObject = "callbackInitVideoAdObject";
	public const string callbackLoadTriggerObject = "callbackLoadTriggerObject";
	public const string callbackOnTriggerClickObject = "callbackOnTriggerClickObject";
	public const string isReceiveEndcardEventNotification = "isReceiveEndcardEventNotification";

	internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

	public void setParam(string key, string value) {
		values[key] = value;
	}

	public void setParam(string key, bool value) {
		values[key] = value;
	}

	internal string Get(string key) {
		object value;
		return values.TryGetValue(key, out value) ? value as string : null;
	}
}

public static class APUnityPlugin {
	public static int prepared;
	public static int played;

	// Answers on the next frame, as the SDK's callback does: succeeds when an app key is set.
	public static void InitVideoAdd(APUnityPluginSetting setting, Action success, Action<string> failure) {
		bool key = !string.IsNullOrEmpty(setting.Get(APUnityPluginSetting.AndroidVideoAdAppKey));
		AdstirVideoReward.Later(() => {
			if (key)
				success();
			else
				failure("no app key");
		});
	}

	public static void PrepareAd() {
		prepared++;
	}

	// Answers a trigger made from the trigger key it was given.
	public static void LoadTrigger(APUnityPluginSetting setting, Action<string> success, Action<string> failure) {
		string key = setting.Get(APUnityPluginSetting.AndroidVideoAdTriggerKey);
		if (string.IsNullOrEmpty(key)) {
			failure("no trigger key");
			return;
		}
		success(JsonConvert.SerializeObject(new Dictionary<string, string> {
			{ "triggerUrl", "https://promotion.invalid/trigger/" + key + ".png" },
			{ "triggerKey", key },
			{ "creativeId", "creative-" + key }
		}));
	}

	public static Dictionary<string, string> parseObjectToDictionary(string json) {
		return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
	}

	public static string getTriggerUrl(Dictionary<string, string> dic) {
		return Value(dic, "triggerUrl");
	}

	public static string getTriggerKey(Dictionary<string, string> dic) {
		return Value(dic, "triggerKey");
	}

	public static string getCreativeId(Dictionary<string, string> dic) {
		return Value(dic, "creativeId");
	}

	private static string Value(Dictionary<string, string> dic, string key) {
		string value;
		return dic.TryGetValue(key, out value) ? value : string.Empty;
	}

	// Plays the video at once, answers the reward for the user it was given, closes the end card.
	public static void OnTriggerClick(APUnityPluginSetting setting, Action<string> success, Action<string> failure, Action endcardClose, Action<string> endcardFailure) {
		if (string.IsNullOrEmpty(setting.Get(APUnityPluginSetting.AndroidVideoAdTriggerKey))) {
			failure("no trigger");
			return;
		}
		played++;
		success(JsonConvert.SerializeObject(new Dictionary<string, string> {
			{ "RewardAmount", "1" },
			{ "RewardUnit", "video" },
			{ "USERID", setting.Get(APUnityPluginSetting.AndroidVideoAdUserId) ?? string.Empty }
		}));
		endcardClose();
	}
}

// Answers come on the next frame; NoFill makes every load fail.
public class AdstirVideoReward {
	public static Action<int> OnLoad, OnFailToLoad, OnComplete, OnCancel, OnClose;
	public static bool NoFill;
	public static bool paused;
	public static string mediaUserId;
	public static int loads;
	private static readonly HashSet<int> spots = new HashSet<int>();
	private static readonly HashSet<int> loaded = new HashSet<int>();

	public static void Init(string media, int[] spotIds) {
		spots.Clear();
		loaded.Clear();
		spots.UnionWith(spotIds);
	}

	public static void SetMediaUserID(string userId) {
		mediaUserId = userId;
	}

	public static void Load(int spot) {
		loads++;
		Later(() => {
			if (!NoFill && spots.Contains(spot)) {
				loaded.Add(spot);
				OnLoad(spot);
			}
			else
				OnFailToLoad(spot);
		});
	}

	// Plays a loaded video to the end, then closes it.
	public static void Show(int spot) {
		if (!loaded.Remove(spot))
			return;
		Later(() => {
			OnComplete(spot);
			OnClose(spot);
		});
	}

	public static void AndroidPause() {
		paused = true;
	}

	public static void AndroidResume() {
		paused = false;
	}

	internal static void Later(Action answer) {
		int frame = Time.frameCount;
		Engine.pending.Add(() => {
			if (Time.frameCount <= frame)
				return false;
			answer();
			return true;
		});
	}
}

public static class MATBinding {
	public static readonly List<string> sent = new List<string>();

	public static void Init(string advertiserId, string conversionKey) {
		Keep("Init " + advertiserId + " " + conversionKey);
	}

	public static void MeasureSession() {
		Keep("MeasureSession");
	}

	public static void SetUserId(string userId) {
		Keep("SetUserId " + userId);
	}

	public static void MeasureActionWithRevenue(string action, double revenue, string currencyCode, string refId) {
		Keep(action + " " + revenue + " " + currencyCode + " " + refId);
	}

	private static void Keep(string line) {
		sent.Add(line);
		Debug.Log("MAT " + line);
	}
}

public static class GrowthPushComponent {
	public static bool registered;			// off, as the save's push flag starts

	public static void ChangeNotificationFlag() {
		registered = !registered;
	}
}
