// Video rewards, the heart meter, the promotion video, install measurement and install rewards.
using System.Linq;
using System.Reflection;
using System.Threading;
using Server;
using UnityEngine;
using Xunit;
using static AdstirVideoReward;
using static AppliPromotionPlayCustom;
using static MainManager;

public class AdTests {
	MessageWindow load, getItem, info;
	UISprite icon, heart;
	UILabel rest;
	GameObject button;

	/// <summary>
	/// Sets private instance fields from alternating name, value pairs; a name GetField cannot find
	/// leaves a null field, and SetValue then throws.
	/// </summary>
	static void Set(object o, params object[] pairs) {
		for (int i = 0; i < pairs.Length; i += 2)
			o.GetType().GetField((string)pairs[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, pairs[i + 1]);
	}

	/// <summary>
	/// Sets the ad switches before the scene starts so it begins with them; a second call with the
	/// same root reads back the save written under it.
	/// </summary>
	static PlayButton Video(bool active, string root = null) {
		DiamondShop.UnityAdsActive = active;
		NoFill = false;
		TestScene.Start(root);
		return MainManager.instance.playButton;
	}

	// The meter as its scene holds it.
	UnityAdsButton Meter(bool active, int language) {
		Video(active);
		DiamondShop.UnityAdsHeartMaxNum = 3;
		PlayerPrefs.SetInt(settingLanguageKey, language);
		button = new GameObject("button");
		// The callback wires the private fields: three windows under the button's object, with the
		// info window open. The icon sits under the get-item window, the heart and label under the
		// info window, and itemNum is 2.
		return TestScene.Add<UnityAdsButton>(b => {
			load = TestScene.Add<MessageWindow>(null, b.gameObject);
			getItem = TestScene.Add<MessageWindow>(null, b.gameObject);
			icon = TestScene.Add<UISprite>(null, getItem.gameObject);
			info = TestScene.Add<MessageWindow>(w => w.openFlag = true, b.gameObject);
			heart = TestScene.Add<UISprite>(null, info.gameObject);
			rest = TestScene.Add<UILabel>(null, info.gameObject);
			Set(b, "buttonObject", button, "loadWindow", load, "getItemWindow", getItem, "getItemSprite", icon,
				"infoWindow", info, "heartSprite", heart, "restNumLabel", rest, "itemNum", 2);
		});
	}

	[Fact]
	public void VideoRewardLoadsPlaysReloadsRetriesAndPauses() {
		// The first start saves user id 7 on a new device root. The second start on that root
		// passes it on, so the media user id reads "7".
		string root = TestScene.NewDevice();
		Video(false, root);
		SaveData.instance.data.user_id = 7;
		SaveData.instance.Save();
		PlayButton play = Video(false, root);
		Assert.Equal("7", mediaUserId);
		int before = loads, done = 0;
		// Later answers only once Time.frameCount passes the frame it was asked on, so the load
		// needs frames before spot 1 reports loaded.
		DiamondShop.UnityAdsActive = true;
		Engine.Frames(3);
		Assert.True(play.GetLoaded(1));
		Assert.Equal(before + 1, loads);

		play.SetShow(() => done++, 1);
		Engine.Frames(3);
		Assert.Equal(1, done);
		// One show counts one watch and asks one more load.
		Assert.Equal(before + 2, loads);

		OnCancel(1);
		Assert.False(play.GetLoaded(1));
		NoFill = true;
		// With NoFill each load fails on the next frame and is asked again. The manual load makes
		// before + 3, and the failures answered in three frames make before + 6.
		play.Load(1);
		Engine.Frames(3);
		Assert.Equal(before + 6, loads);
		NoFill = false;
		Engine.Frames(2);
		Assert.True(play.GetLoaded(1));

		// The pause handler pauses the network at once, and it resumes on the next frame.
		play.SendMessage("OnApplicationPause");
		Assert.True(paused);
		Engine.Frame();
		Assert.False(paused);
	}

	[Fact]
	public void HeartMeterTapCountsWatchAndGrantsLivesOnce() {
		UnityAdsButton meter = Meter(true, languageJapanese);
		GameServer server = TestScene.Server();
		var data = SaveData.instance.data;
		// Two of the three hearts are filled, so the label shows one watch left.
		data.unityAdsHeartNum = 2;
		int lives = data.chancePoint;
		Engine.Frame();
		Assert.True(button.activeSelf);
		Assert.Equal(1f / 120f, heart.fillAmount, 4);
		Assert.Equal("あと1回でライフ1つゲット！", rest.text);
		Assert.False(UnityAdsButton.AnimationFlag);
		meter.SendMessage("OnClick");
		Engine.Frame();
		Assert.False(button.activeSelf);
		Assert.Equal("満タン！", rest.text);
		Assert.True(UnityAdsButton.AnimationFlag);
		// The server answers on its own thread, so the test waits for both before stopping it;
		// Single shows the tap sent exactly one request.
		TestScene.Until(() => getItem.openFlag && server.Received.Any());
		server.Stop();
		Assert.Equal($"{Global.deviceId},3,3,{lives},5,1,{data.diamondPoint},111,1", string.Join(",", server.Received.Single().Form.Values));
		Assert.Equal("life", icon.spriteName);
		Assert.False(DiamondShop.UnityAdsActive || UnityAdsButton.AnimationFlag || info.openFlag);
		// After 130 frames the lives have risen by itemNum, 2, and the heart count is back to 0.
		Engine.Frames(130);
		Assert.Equal(lives + 2, data.chancePoint);
		Assert.Equal(0, data.unityAdsHeartNum);
	}

	[Fact]
	public void HeartMeterInEnglishInCageAndLoadingWindow() {
		Meter(true, languageEnglish);
		Engine.Frame();
		Assert.Equal("3 more videos.", rest.text);
		Application.loadedLevelName = "Cage";
		Engine.Frame();
		Assert.False(button.activeSelf);

		// Nothing gives the loading window time: it closes on its first frame, its dots count on.
		string dots = "";
		for (int i = 0; i < 61; i++) {
			load.Open();
			Engine.Frame();
			// The text's length past seven characters is the dot count. It rises every 20 frames
			// from 1 to 3 and is back to 1 on the 61st.
			dots += load.text.Length - 7;
		}
		Assert.False(load.gameObject.activeSelf);
		Assert.Equal(new string('1', 20) + new string('2', 20) + new string('3', 20) + "1", dots);
	}

	static AppliPromotionPlayCustom Promotion(int language, string appKey) {
		TestScene.Start();
		PlayerPrefs.SetInt(settingLanguageKey, language);
		// The trigger key "t" lets APUnityPlugin.LoadTrigger and OnTriggerClick succeed.
		return TestScene.Add<AppliPromotionPlayCustom>(p => Set(p, "androidVideoAppKey", appKey, "androidVideoAdTriggerKey", "t"));
	}

	[Fact]
	public void PromotionVideoStartsInJapaneseWithAppKeyAndPlays() {
		// English with a key and Japanese without one both leave the video off. VideoPlay neither
		// plays nor calls back, or played would differ from the plugin's count.
		foreach (var (language, key) in new[] { (languageEnglish, "app"), (languageJapanese, "") }) {
			Promotion(language, key);
			Engine.Frames(40);
			int played = APUnityPlugin.played;
			VideoPlay(ok => played--, "7");
			Assert.False(IsPlay);
			Assert.Equal(played, APUnityPlugin.played);
		}
		var promotion = Promotion(languageJapanese, "app");
		// Japanese with a key turns playing on at the 31st frame and not before.
		Engine.Frames(30);
		Assert.False(IsPlay);
		Engine.Frame();
		Assert.True(IsPlay);
		int results = 0;
		// A total of 2 means success came twice and failure, which adds 100, never came; the call
		// with a null callback must not throw.
		VideoPlay(ok => results += ok ? 1 : 100, "7");
		VideoPlay(null, "7");
		Assert.Equal(2, results);

		// A second component is removed on its first frame while its object stays, and Instance
		// keeps the first.
		var second = TestScene.Add<AppliPromotionPlayCustom>();
		Engine.Frame();
		Assert.True(second == null && second.gameObject != null && Instance == promotion);
	}

	[Fact]
	public void InstallMeasurementStartsOnceThenSendsPurchases() {
		TestScene.Start();
		// Clears the private static init flag so an earlier test's init does not carry over.
		typeof(MatInit).GetField("init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		MATBinding.sent.Clear();
		MatInit.Purchase(1.5, "JPY", "before");
		// A blank advertiser id or conversion key inits nothing, and of the two full ones only the
		// first inits; the earlier purchase was dropped.
		foreach (var (advertiser, key) in new[] { ("", "c"), ("a", ""), ("a", "c"), ("a", "c") }) {
			TestScene.Add<MatInit>(m => Set(m, "advertiserId", advertiser, "conversionKey", key));
			Engine.Frame();
		}
		SaveData.instance.data.user_id = 12;
		MatInit.Purchase(1.5, "JPY", "ref");
		Assert.Equal(new[] { "Init a c", "MeasureSession", "SetUserId 12", "Purchase 1.5 JPY ref" }, MATBinding.sent);
	}

	[Fact]
	public void InstallRewardMarketAndDiamondsOnce() {
		TestScene.Start();
		GameServer server = TestScene.Server();
		PlayerPrefs.SetInt(settingLanguageKey, languageJapanese);
		Global.country = "JP";
		var data = SaveData.instance.data;
		int diamonds = data.diamondPoint;
		RewardBox box = TestScene.Add<RewardBox>(b => {
			b.market_URL = "market://x";
			b.package_name = "com.other";
			b.push_type = 2;
			b.app_id = 5;
			b.window = TestScene.Add<MessageWindow>(w => w.openFlag = true);
			b.rewardWindow = TestScene.Add<RewardWindow>(w => w.openFlag = true);
			b.massageWindow = TestScene.Add<MessageWindow>();
			b.massageWindowTitle = TestScene.Add<UILabel>();
			b.massageWindowLabel = TestScene.Add<UILabel>();
			b.massageWindowSprite = TestScene.Add<UISprite>();
		});
		box.GoMarket();
		Assert.Equal("market://x", Application.openedUrls.Last());
		Assert.False(box.window.openFlag);
		// Two claims send five requests, and the server refuses the second submit_reward with 409,
		// so diamonds rise by 5 once.
		box.GetReword();
		box.GetReword();
		TestScene.Until(() => server.Received.Count == 5);
		// Answers come on other threads; the sleep lets them arrive so the two frames can deliver
		// them.
		Thread.Sleep(200);
		Engine.Frames(2);
		Assert.Equal(diamonds + 5, data.diamondPoint);
		Assert.True(box.massageWindow.openFlag && !box.rewardWindow.openFlag);
		Assert.Equal("ダイヤを5つプレゼント diamond", box.massageWindowLabel.text + " " + box.massageWindowSprite.spriteName);
		// Sorted because the threads finish in any order; the device id is shown as D.
		Assert.Equal("insertUserAction:D,5,10000,1 insertUserAction:D,5,10001,1 submit_reward:D,com.other submit_reward:D,com.other updateUserStatus:JP,D,1",
			string.Join(" ", server.Received.Select(r => r.Path.Split('/').Last() + ":" + string.Join(",", r.Form.Values).Replace(Global.deviceId, "D")).Order()));

		Global.country = "US";
		// With country US the English text shows and 3 more diamonds arrive, 8 over the start.
		box.RewordSuccess(1, 9);
		Assert.Equal("Presents three Diamond", box.massageWindowLabel.text);
		Assert.Equal(diamonds + 8, data.diamondPoint);
		server.Stop();
		Engine.Pause(true);
		// Starting again on the same storage root reads back the saved total.
		TestScene.Start(Cross.Android.UserData.ExternalStorageDirectory);
		Assert.Equal(diamonds + 8, SaveData.instance.data.diamondPoint);
	}
}
