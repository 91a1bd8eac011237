/*
 * Tests the Android back key and the quit dialog, the scene-switching SceneManager, window open
 * and close tweens, and banner-dependent layout. Fresh restarts the test scene and clears the
 * static flags and the analytics log that the tests rely on. Back drops a back-button component
 * into the current scene, presses Escape for one frame and reports the scene loaded afterwards.
 * Analytics events and APUnityPlugin.played show which paths ran.
 */
using System.Collections.Generic;
using System.Reflection;
using Cross.Android;
using Cross.Android.Analytics;
using UnityEngine;
using Xunit;

public class NavigationTests {
	/// <summary>
	/// Target for a Window's completion messages; records the method names in the order they are
	/// called.
	/// </summary>
	public class Receiver : MonoBehaviour {
		public List<string> got = new List<string>();
		void Opened() { got.Add("Opened"); }
		void Closed() { got.Add("Closed"); }
	}

	/// <summary>
	/// Writes a non-public instance field by reflection, for settings such as the video keys and
	/// adBanner.
	/// </summary>
	static void Set(object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// These flags are static, so each test starts with them cleared, the banner on and no
	/// analytics sent.
	/// </summary>
	static void Fresh() {
		TestScene.Start();
		UnityAdsButton.AnimationFlag = false;
		VisitManager.VisitMode = false;
		AndroidBackButtonCustom.EventRankingFlag = AndroidBackButtonCustom.WeeklyEventRankingFlag = AndroidBackButtonCustom.NormalRankingFlag = false;
		DiamondShop.BannerDisp = true;
		AnalyticsManager.sent.Clear();
	}

	// Loads the scene, puts the back button in it, presses the back key; returns the scene then.
	static string Back(string scene) {
		// Null keeps the current scene, as after ReadyVideoInCage.
		if (scene != null)
			SceneManager2.instance.Load(scene);
		TestScene.Add<AndroidBackButtonCustom>();
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		return Application.loadedLevelName;
	}

	// A promotion video made ready in the cage (the network plays only for Japanese players).
	static void ReadyVideoInCage() {
		SceneManager2.instance.Load("Cage");
		PlayerPrefs.SetInt(MainManager.settingLanguageKey, MainManager.languageJapanese);
		TestScene.Add<AppliPromotionPlayCustom>(p => { Set(p, "androidVideoAppKey", "app"); Set(p, "androidVideoAdTriggerKey", "trigger"); });
		Engine.Frames(32);
		Assert.True(AppliPromotionPlayCustom.IsPlay);
	}

	[Fact]
	public void BackKeyLeavesEachScene() {
		Fresh();
		// Ranking returns to stage select without an analytics event; stage select goes to Title
		// and logs one.
		Assert.Equal("StageSelect000", Back("Ranking"));
		Assert.Equal("Title", Back("StageSelect000"));
		Assert.Equal(new[] { "StageSelect/Click/StageSelect_Title" }, AnalyticsManager.sent);

		ReadyVideoInCage();
		int played = APUnityPlugin.played;
		// With the video ready, leaving the cage logs a second event and plays the video once.
		Assert.Equal("StageSelect000", Back(null));
		Assert.Equal("Cage/Click/Cage_StageSelect", AnalyticsManager.sent[1]);
		Assert.Equal(played + 1, APUnityPlugin.played);
	}

	[Fact]
	public void BackKeyStaysWhileBlocked() {
		Fresh();
		// Each ranking flag on its own keeps the back key in stage select.
		foreach (string flag in new[] { "EventRankingFlag", "WeeklyEventRankingFlag", "NormalRankingFlag" }) {
			FieldInfo f = typeof(AndroidBackButtonCustom).GetField(flag);
			f.SetValue(null, true);
			Assert.Equal("StageSelect000", Back("StageSelect000"));
			f.SetValue(null, false);
		}
		VisitManager.VisitMode = true;
		Assert.Equal("Cage", Back("Cage"));
		VisitManager.VisitMode = false;
		// The ad animation flag holds all three scenes, and none of these blocked presses logs
		// analytics.
		UnityAdsButton.AnimationFlag = true;
		foreach (string scene in new[] { "Ranking", "StageSelect000", "Cage" })
			Assert.Equal(scene, Back(scene));
		Assert.Empty(AnalyticsManager.sent);

		// With ads off the cage is left without the video.
		UnityAdsButton.AnimationFlag = false;
		DiamondShop.BannerDisp = false;
		ReadyVideoInCage();
		// played is read just before the press, so only this press is measured.
		int played = APUnityPlugin.played;
		Assert.Equal("StageSelect000", Back(null));
		Assert.Equal(played, APUnityPlugin.played);
	}

	[Fact]
	public void QuitSavesAndQuits() {
		Fresh();
		string root = UserData.ExternalStorageDirectory;
		// Cleared first so the assertion sees only this click's quit request; the restart from the
		// same storage then reads the coins saved on quit.
		Application.quitRequested = false;
		SaveData.instance.data.coinNum = 77;
		TestScene.Add<AndroidButtonDialogQuitCustom>().SendMessage("OnClick");
		Assert.True(Application.quitRequested);
		TestScene.Start(root);
		Assert.Equal(77, SaveData.instance.data.coinNum);
	}

	[Fact]
	public void SceneManagerSwitchesSceneObjects() {
		Fresh();
		GameObject title = new GameObject("Title"), game = new GameObject("Game");
		LoadManager load = TestScene.Add<LoadManager>(l => l.curtain = TestScene.Add<UIWidget>());
		load.gameObject.SetActive(false);
		SceneManager manager = TestScene.Add<SceneManager>(m => {
			m.develop = new SceneManager.Develop(false, SceneManager.Scene.None);
			m.sceneObject = new[] { new SceneManager.SceneObject(title, SceneManager.Scene.Title), new SceneManager.SceneObject(game, SceneManager.Scene.Game) };
			m.load = load;
		});
		// After one frame both scene objects are inactive and parked under the manager, with the
		// loader shown at curtain alpha 0. The curtain reaches 0.5 at 15 frames and 1 at 30, when
		// Title is activated and unparented; the loader hides 30 frames later.
		Engine.Frame();
		Assert.True(!title.activeSelf && !game.activeSelf && title.transform.parent == manager.transform && load.gameObject.activeSelf && load.curtain.alpha == 0);
		Engine.Frames(15);
		Assert.Equal(0.5f, load.curtain.alpha, 2);
		Engine.Frames(15);
		Assert.True(title.activeSelf && !game.activeSelf && title.transform.parent == null && load.gameObject.activeSelf && load.curtain.alpha == 1);
		Engine.Frames(30);
		Assert.True(!load.gameObject.activeSelf && load.curtain.alpha == 0);

		// Changing to Game activates it and parks Title back under the manager with a y scale of
		// 0.0001.
		manager.SceneChange(SceneManager.Scene.Game);
		Engine.Frames(60);
		Assert.True(game.activeSelf && !title.activeSelf && !load.gameObject.activeSelf);
		Assert.True(title.transform.localScale.y == 0.0001f && title.transform.parent == manager.transform);

		// A manager in develop mode with Ranking goes straight to that scene and becomes
		// Global.scene.
		TestScene.Add<SceneManager>(m => {
			m.develop = new SceneManager.Develop(true, SceneManager.Scene.Ranking);
			m.sceneObject = new[] { new SceneManager.SceneObject(new GameObject("Ranking"), SceneManager.Scene.Ranking) };
			m.load = load;
		});
		Engine.Frames(31);
		Assert.Equal(SceneManager.Scene.Ranking, Global.scene.scene);
		Assert.True(Global.scene.sceneObject[0].gameObject.activeSelf);
	}

	[Fact]
	public void WindowOpensAndCloses() {
		Fresh();
		GameObject hidden = new GameObject("Content");
		Receiver receiver = TestScene.Add<Receiver>();
		int finished = 0;
		Window window = TestScene.Add<Window>(w => {
			w.openCloseTime = 0.5f;
			w.tweenInvisibleObjects = new List<GameObject> { hidden };
			w.sendGameObjects = new List<Window.SendGameObject> { new Window.SendGameObject { gameObject = receiver.gameObject, openCompleteSendMethod = "Opened", closeCompleteSendMethod = "Closed" } };
			w.openFinish = () => finished++;
		});
		// Content listed as tween-invisible stays hidden until opening completes.
		Assert.False(hidden.activeSelf);
		window.Open();
		// Open starts from a y scale of 0.00001; with openCloseTime 0.5 the window is about half
		// open after 15 frames.
		Assert.Equal(0.00001f, window.transform.localScale.y);
		Engine.Frames(15);
		Assert.InRange(window.transform.localScale.y, 0.45f, 0.55f);
		// Open and Close during the opening tween do not change it: 15 frames later the window is
		// fully open, shows the content and has run openFinish and Opened once.
		window.Open();
		window.Close();
		Assert.False(hidden.activeSelf);
		Engine.Frames(15);
		Assert.True(window.transform.localScale.y == 1 && hidden.activeSelf && finished == 1);
		Assert.Equal(new[] { "Opened" }, receiver.got);
		// Opening a window that is already open does not call openFinish again.
		window.Open();
		Engine.Frames(40);
		Assert.Equal(1, finished);

		// Close hides the content at once and, 30 frames on, leaves the window shrunk with Closed
		// sent.
		window.Close();
		Assert.False(hidden.activeSelf);
		Engine.Frames(30);
		Assert.Equal(0.00001f, window.transform.localScale.y);
		Assert.Equal(new[] { "Opened", "Closed" }, receiver.got);

		MessageWindow message = TestScene.Add<MessageWindow>();
		Assert.False(message.gameObject.activeSelf);
		// openFlag's setter shows and hides the message window's object, and an Open message sent
		// while it is off leaves it hidden.
		message.openFlag = true;
		Assert.True(message.gameObject.activeSelf);
		message.openFlag = false;
		message.SendMessage("Open");
		Assert.False(message.gameObject.activeSelf);
	}

	[Fact]
	public void BannerLayoutFollowsBannerSwitch() {
		foreach (bool banner in new[] { false, true }) {
			Fresh();
			DiamondShop.BannerDisp = banner;
			GameObject shown = new GameObject("Shown"), off = new GameObject("Off"), balance = new GameObject("Balance");
			off.SetActive(false);
			balance.transform.localPosition = new Vector3(5, 5, 0);
			// Three checkers: one with a shown banner object, one with a hidden one and one with
			// none.
			TestScene.Add<BannerAdCheck>(c => Set(c, "adBanner", shown));
			TestScene.Add<BannerAdCheck>(c => Set(c, "adBanner", off));
			TestScene.Add<BannerAdCheck>();
			BannerAdBalance b = TestScene.Add<BannerAdBalance>(c => {
				c.transform.localPosition = new Vector3(1, 2, 0);
				c.newPosition = new Vector3(1, -8, 0);
				c.iPhoneBalanceObject = balance;
			});
			// Both banner objects follow the switch whatever their starting state.
			Assert.Equal(banner, shown.activeSelf);
			Assert.Equal(banner, off.activeSelf);
			// Without banners the balance succeeds and moves from (1, 2, 0) to newPosition (1, -8,
			// 0), giving a differencePos of (0, -10, 0), and the iPhone balance object ends at
			// zero; with banners nothing moves.
			Assert.Equal(!banner, b.success);
			Assert.Equal(banner ? new Vector3(1, 2, 0) : new Vector3(1, -8, 0), b.transform.localPosition);
			Assert.Equal(banner ? Vector3.zero : new Vector3(0, -10, 0), b.differencePos);
			Assert.Equal(banner ? new Vector3(5, 5, 0) : Vector3.zero, balance.transform.localPosition);
		}
	}
}
