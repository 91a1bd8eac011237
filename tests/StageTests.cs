/*
 * Tests the stage map, the background loader, the mission window, the time gauge and the score
 * counter. Map builds a scene with a given number of stageStars entries and icons at (10i, 100i)
 * under an icon manager scaled 0.5, and the tests run frames before asserting. Statics such as
 * StageData, WorldManager, DiamondShop, FB and FacebookManager are set around Map because the map
 * reads them. Mission builds a MissionWindow over a BlockManager and a time gauge and opens it at
 * once.
 */
using System;
using UnityEngine;
using Xunit;
using static TestScene;

public class StageTests {
	/// <summary>
	/// Returns the component so a hidden part can be built inline.
	/// </summary>
	static T Off<T>(T c) where T : Component {
		c.gameObject.SetActive(false);
		return c;
	}

	// Normal world 2 of 2, icons at (10i, 100i).
	static StageMapManager Map(int stars, int icons = 50) {
		TestScene.Start();
		StageData.worldNumber = 1;
		StageData.stageTotal = 100;
		WorldManager.worldMode = 0;
		DiamondShop.FacebookFlag = false;
		// Adds `stars` zero entries. Only the count matters here.
		SaveData.instance.data.stageStars.AddRange(new int[stars]);
		TestScene.Add<StageSelectManager>(s => s.readyWindow = TestScene.Add<MessageWindow>());
		StageIconManager im = TestScene.Add<StageIconManager>();
		// Because of this scale, map points are half the icon positions: icon 49 at (490, 4900)
		// puts the camera at (245, 2450).
		im.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		for (int i = 0; i < icons; i++)
			im.stageIconList.Add(TestScene.Add<StageIcon>(c => {
				c.transform.localPosition = new Vector3(10 * i, 100 * i);
				c.sprite = TestScene.Add<UISprite>(null, c.gameObject);
				c.lockIcon = TestScene.Add<UISprite>(null, c.gameObject);
				c.friendIcon = TestScene.Add<UITexture>(null, c.gameObject);
			}));
		return TestScene.Add<StageMapManager>(m => {
			m.stageIconManager = im;
			m.touchMove = TestScene.Add<TouchMove>(t => t.camera = TestScene.Add<Camera>());
			m.oldDraggablePanel = TestScene.Add<UIPanel>();
			m.oldDragUpper = new GameObject();
			m.backgroundLoader = Bg(0);
			m.stageParticle = TestScene.Add<ParticleSystem>();
			m.lastStageParticle = Off(TestScene.Add<ParticleSystem>());
			m.catIcon = TestScene.Add<CatManager>(c => c.catSprite = TestScene.Add<UISprite>());
			m.finger = Off(TestScene.Add<UISprite>());
		});
	}

	static StageIcon Icon(StageMapManager m, int i) {
		return m.stageIconManager.stageIconList[i];
	}

	static BackgroundLoader Bg(int no, bool init = false) {
		return TestScene.Add<BackgroundLoader>(b => {
			b.gameObject.AddComponent<MeshRenderer>();
			b.transform.localScale = new Vector3(1000, 2000, 1);
			b.material = new Material();
			b.bgName = "bg_s_";
			b.bgNo = no;
			b.init = init;
		});
	}

	/// <summary>
	/// The loaded texture goes on the renderer's shared material. The loader's own material is
	/// checked to stay empty.
	/// </summary>
	static string Shown(BackgroundLoader b) {
		Assert.Null(b.material.mainTexture);
		return b.bgName + b.bgNo + ":" + b.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
	}

	[Fact]
	public void MapStartWithDogIcon() {
		StageMapManager m = Map(99);
		BuyDiamondWindow.GetItem(BuyDiamondWindow.Category.DifficultStageUnlock, 1, 3, 0, false);
		BuyDiamondWindow.GetItem(BuyDiamondWindow.Category.StageUnlock, 1, 1, 0, false);
		MainManager.instance.GetCatGift(ORMAccess.CategoryType.Cat, 3, 100);
		Engine.Frame();
		// With 99 entries this is the second world, so icon 49 is stage 100. The last-stage
		// particle sits at icon 49's unscaled position.
		Assert.Equal(("frame_2_1", 100, "bg_s_2:64", new Vector3(245, 2450), false, true, new Vector3(490, 4900)), (Icon(m, 0).sprite.spriteName, Icon(m, 49).stageIndex, Shown(m.backgroundLoader), m.touchMove.camera.transform.localPosition, On(m.finger), On(m.lastStageParticle), m.lastStageParticle.transform.localPosition));
		Transform cat = m.catIcon.transform;
		Assert.Equal(("cat_3_1", 2000f), (m.catIcon.catSprite.spriteName, cat.localPosition.y));
		Assert.InRange(cat.localPosition.x, 340, 415);
		cat.localPosition = Vector3.zero;
		// After 30 frames the dog icon ends at x 30, which is 80 - 50, with y 50 kept.
		m.MoveCatIconPoint(new Vector3(80, 50));
		Engine.Frames(30);
		Assert.Equal(new Vector3(30, 50), cat.localPosition);
		m = Map(0);
		StageData.worldNumber = 0;
		BuyDiamondWindow.GetItem(BuyDiamondWindow.Category.DifficultStageUnlock, 1, 3, 0, false);
		Engine.Frame();
		// The camera is at (15, 150), half of icon 3's (30, 300). Icon 3 is unlocked and icon 4 is
		// locked.
		Assert.Equal(("bg_d_1:64", true, false, new Vector3(15, 150), false, true), (Shown(m.backgroundLoader), On(m.finger), On(m.catIcon), m.touchMove.camera.transform.localPosition, On(Icon(m, 3).lockIcon), On(Icon(m, 4).lockIcon)));
	}

	[Fact]
	public void EventMap() {
		StageMapManager m = Map(62, 10);
		m.touchMove = null;
		StageData.stageTotal = 73;
		Engine.Frame();
		// Index 22 only exists because the map grew the list past the ten icons built here, up to
		// stage 73. The upper drag object is 200 above icon 22's y of 1320.
		Assert.Equal((73, new Vector3(20, 1320), 1520f, new Vector3(0, -380), 380f), (Icon(m, 22).stageIndex, Icon(m, 22).transform.localPosition, m.oldDragUpper.transform.localPosition.y, m.oldDraggablePanel.transform.localPosition, m.oldDraggablePanel.baseClipRegion.y));
	}

	[Fact]
	public void NextStageOpens() {
		StageMapManager m = Map(60);
		StageMapManager.SetNextStageMotion();
		AudioSource se = MainManager.instance.se[(int)MainManager.SoundType.StageOpen];
		UISprite sprite = Icon(m, 10).sprite;
		MessageWindow ready = StageMapManager.stageSelectManager.readyWindow;
		// After 86 frames icon 10 is still locked and silent. Ten frames later the particle plays
		// at (50, 500, -100), half of icon 10's position.
		Engine.Frames(86);
		Assert.Equal((true, false, false), (On(Icon(m, 10).lockIcon), On(sprite), se.isPlaying));
		Engine.Frames(10);
		Assert.Equal((true, true, true, new Vector3(50, 500, -100)), (m.stageParticle.isPlaying, se.isPlaying, On(sprite), m.stageParticle.transform.localPosition));
		Engine.Frames(90);
		// The ready window shows stage 61, which is icon 10 of the second world.
		Assert.Equal((Vector3.one, true, "61"), (sprite.transform.localScale, ready.openFlag, ready.text));
	}

	[Fact]
	public void FriendsOnMap() {
		FB.UserId = "60";
		FacebookManager.friends.Clear();
		foreach (int score in new[] { 60, 70, 30 })
			FacebookManager.friends.Add(new FacebookResult.Entry { user = new FacebookResult.User { id = "" + score }, score = score });
		foreach (bool signedIn in new[] { true, false }) {
			FB.IsLoggedIn = signedIn;
			FacebookManager.pictureRequests.Clear();
			StageMapManager m = Map(60);
			DiamondShop.FacebookFlag = true;
			Engine.Frame();
			string shown = string.Join(" ", FacebookManager.pictureRequests);
			foreach (StageIcon icon in m.stageIconManager.stageIconList)
				shown += icon.friendIcon.mainTexture != null ? " " + icon.stageIndex : "";
			// When signed in, "me" is requested, then the friends other than the user's own id, 70
			// and 30. Friend icons appear at stages score + 1 within this world: 61 and 71. Signed
			// out, nothing is requested or shown.
			Assert.Equal(signedIn ? "me 70 30 61 71" : "", shown);
		}
		// 60 is the number of stageStars entries given to Map.
		Assert.Equal(60, FacebookManager.postedScore);
	}

	[Fact]
	public void Background() {
		TestScene.Start();
		BackgroundLoader b = Bg(3, true);
		Engine.Frame();
		Assert.Equal("bg_s_3:64", Shown(b));
		b.Set(9);
		// The loader is left inactive after Set(9).
		Assert.False(On(b));
	}

	static MissionWindow Mission(int stars, Action<BlockManager> set, float maxTime = 60) {
		TestScene.Start();
		PlayerPrefs.SetInt(MainManager.settingLanguageKey, MainManager.languageEnglish);
		WorldManager.worldMode = 0;
		SaveData.instance.data.stageStars.AddRange(new int[stars]);
		MissionWindow w = TestScene.Add<MissionWindow>(x => {
			x.window = TestScene.Add<MessageWindow>(m => m.label = TestScene.Add<UILabel>());
			x.blockManager = TestScene.Add<BlockManager>(set);
			x.stageModeManager = TestScene.Add<StageModeManager>(s => s.timeGauge = TestScene.Add<TimeGauge>(t => {
				t.timeGaugePrefab = new GameObject();
				t.restTimeLabel = TestScene.Add<UILabel>();
				t.addTimeLabel = TestScene.Add<UILabel>();
				t.maxTime = maxTime;
				t.speed = 1;
			}));
			x.bossLabel = TestScene.Add<UILabel>();
		});
		w.Open();
		return w;
	}

	[Fact]
	public void MissionWindowOpens() {
		StageData.EndlessEventFlag = false;
		// A plate-only mission with 9 entries leaves the window text null.
		Assert.Null(Mission(9, b => b.plateTotal = 1).window.text);
		// With maxTime 0 and no goals, the window does not open.
		Assert.False(Mission(40, b => { }, 0).window.openFlag);
		MissionWindow w = Mission(40, b => { b.enemyTotal = 2; b.loopPlateTotal = 1; b.bossFlag = true; });
		Assert.Equal(("★Let's defeat the enemy\n★Let's break the loop panel\n[FF0000]★Let's clear the mission in time", "!Boss appearance!", true), (w.window.label.text, w.bossLabel.text, w.window.openFlag));
		// The window closes on its own within 121 frames, and it opens again after Open.
		Engine.Frames(121);
		Assert.False(w.window.openFlag);
		w.Open();
		Engine.Frame();
		Assert.True(w.window.openFlag);
	}

	[Fact]
	public void TimeGaugeCounts() {
		StageModeManager s = Mission(40, b => { }, 10).stageModeManager;
		TimeGauge g = s.timeGauge;
		AudioSource se = MainManager.instance.se[(int)MainManager.SoundType.TimeCountDown];
		// 301 frames take the 10-second gauge down to 5 and start the countdown sound. The bar is
		// then about half its width.
		Engine.Frames(301);
		Assert.Equal((true, "5"), (se.isPlaying, g.restTimeLabel.text));
		Assert.InRange(g.timeGaugePrefab.transform.localScale.x, 0.5f, 0.55f);
		se.Stop();
		// Stop and then pause each hold for 60 frames without the sound coming back.
		g.stop = true;
		Engine.Frames(60);
		g.stop = false;
		s.pause = true;
		Engine.Frames(60);
		Assert.False(se.isPlaying);
		g.AddTime(3, false);
		g.AddTime(3, true);
		Engine.Frame();
		Assert.Equal("+3 8", g.addTimeLabel.text + " " + g.restTimeLabel.text);
		g.AddTime(30, true);
		s.pause = false;
		// Even after 30 seconds are added, 700 frames bring restTime to exactly 0.
		Engine.Frames(700);
		Assert.Equal(0, g.restTime);
	}

	[Fact]
	public void ScoreEases() {
		TestScene.Start();
		Score s = TestScene.Add<Score>(x => x.numberLabel = TestScene.Add<UILabel>());
		string shown = "";
		for (int i = 0; i < 8; i++) {
			// The first seven frames ease toward 100 by about half the gap each time. The drop to
			// 30 shows at once, without easing.
			s.currentValue = i < 7 ? 100 : 30;
			Engine.Frame();
			shown += s.numberLabel.text + " ";
		}
		Assert.Equal("50 75 87 93 96 98 100 30 ", shown);
	}
}
