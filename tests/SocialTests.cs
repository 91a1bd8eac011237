/*
 * Tests the sharing buttons. A post button sends text to Twitter or LINE and notifies a target, a
 * screenshot button saves and shows a picture and prepares it for sharing, a share button passes
 * the picture on and reports an action, and an invite button opens a window. Static flags choose
 * the service and say which apps exist, and the posts are collected in static lists that Social
 * clears. Receiver counts how many times the post button reported success.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Cross.Android;
using Server;
using UnityEngine;
using Xunit;

public class SocialTests {
	class Receiver : MonoBehaviour {
		public int got;
		void Posted() { got++; }
	}

	/// <summary>
	/// The input's label is the button's text label, so typing in the input changes the text that
	/// gets posted.
	/// </summary>
	static NormalTweetButton Tweet(bool inputFlag, bool twitterOnly, Receiver target) {
		NormalTweetButton b = TestScene.Add<NormalTweetButton>(c => {
			c.textLabel = TestScene.Add<UILabel>();
			c.input = TestScene.Add<UIInput>(i => i.label = c.textLabel);
			c.errorLabel = TestScene.Add<UILabel>();
			c.errorWindow = TestScene.Add<MessageWindow>();
			c.text = "fixed";
			c.InputFlag = inputFlag;
			c.twitterOnly = twitterOnly;
			c.target = target.gameObject;
			c.methodName = "Posted";
		});
		Engine.Frame();
		return b;
	}

	/// <summary>
	/// line chooses LINE over Twitter. The two app flags say whether each app is installed.
	/// </summary>
	static void Social(bool line, bool twitterApp, bool lineApp) {
		DiamondShop.ResultSocialLineFlag = line;
		TwitterManager.IsExistApplication = twitterApp;
		LineManager.IsExistApplication = lineApp;
		TwitterManager.posts.Clear();
		LineManager.posts.Clear();
	}

	[Fact]
	public void PostGoesToTwitterOrLineWithLabelTextAndTellsTarget() {
		TestScene.Start();
		Receiver target = TestScene.Add<Receiver>();
		Social(false, true, true);
		NormalTweetButton b = Tweet(true, false, target);
		// In input mode, both the input and the label start with the fixed text.
		Assert.Equal(("fixed", "fixed"), (b.input.value, b.textLabel.text));
		b.input.value = "typed";
		b.gameObject.SendMessage("OnClick");
		Assert.Equal(new[] { "typed" }, TwitterManager.posts);
		Assert.Equal(1, target.got);

		DiamondShop.ResultSocialLineFlag = true;
		b.gameObject.SendMessage("OnClick");
		Assert.Equal(new[] { "typed" }, LineManager.posts);
		Assert.Equal(2, target.got);

		// twitterOnly posts the fixed text to Twitter even though the LINE flag is set, and
		// ignores what is in the label.
		Social(true, true, false);
		NormalTweetButton only = Tweet(false, true, target);
		Assert.Equal(string.Empty, only.textLabel.text);
		only.textLabel.text = "typed";
		only.gameObject.SendMessage("OnClick");
		Assert.Equal(new[] { "fixed" }, TwitterManager.posts);
		Assert.Empty(LineManager.posts);
	}

	[Fact]
	public void PostWithoutAppShowsErrorInLanguageAndPostsNothing() {
		TestScene.Start();
		Receiver target = TestScene.Add<Receiver>();
		TestScene.Language(false, true);
		Social(false, false, true);
		NormalTweetButton b = Tweet(true, false, target);
		// Twitter is chosen but missing, so the error appears in the language set above and
		// nothing is posted.
		b.gameObject.SendMessage("OnClick");
		Assert.Equal("Not installed!", b.errorLabel.text);
		Assert.True(b.errorWindow.openFlag);

		TestScene.Language(true, false);
		Social(true, true, false);
		NormalTweetButton line = Tweet(true, false, target);
		line.gameObject.SendMessage("OnClick");
		Assert.Equal("インストールしてないよ！", line.errorLabel.text);
		Assert.Empty(TwitterManager.posts);
		Assert.Empty(LineManager.posts);
		// A failed post never notifies the target.
		Assert.Equal(0, target.got);
	}

	// Sets the button's private fields as the scene would, then runs Start.
	static ScreenShotButton Screenshot(params object[] fields) {
		// This order must match the order of the arguments callers pass.
		string[] names = { "targetTexture", "frontPanel", "screenShotWindow", "screenShotShareButton", "screenShotShareButtonLabel", "zoomFilter" };
		ScreenShotButton b = TestScene.Add<ScreenShotButton>(c => {
			for (int i = 0; i < names.Length; i++)
				typeof(ScreenShotButton).GetField(names[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, fields[i]);
		});
		Engine.Frame();
		return b;
	}

	[Fact]
	public void ScreenshotIsSavedShownAndReadyToShare() {
		TestScene.Start();
		TestScene.Language(false, true);
		UITexture texture = TestScene.Add<UITexture>(c => c.height = 400);
		UIPanel front = TestScene.Add<UIPanel>();
		MessageWindow window = TestScene.Add<MessageWindow>(m => m.label = TestScene.Add<UILabel>());
		ScreenShotShareButton share = TestScene.Add<ScreenShotShareButton>(c => c.url = "old");
		UILabel label = TestScene.Add<UILabel>();
		ScreenShotButton b = Screenshot(texture, front, window, share, label, new GameObject("Filter"));
		// Shifted back one second, because the file name only keeps whole seconds.
		DateTime before = DateTime.Now.AddSeconds(-1);

		b.gameObject.SendMessage("OnClick");
		// The second click arrives during the capture. The single file found below shows that it
		// saves nothing more.
		b.gameObject.SendMessage("OnClick");
		// During the capture the front panel is moved out of view, and it returns to 0 afterwards.
		Assert.Equal(-10000f, front.transform.localPosition.y);
		TestScene.Until(() => window.openFlag);

		Assert.Equal(0f, front.transform.localPosition.y);
		string folder = UserData.ExternalStorageDirectory + Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/DogLife";
		string file = Assert.Single(Directory.GetFiles(folder));
		DateTime taken = DateTime.ParseExact(Path.GetFileName(file), "yyyy-MM-dd-HH-mm-ss'.png'", CultureInfo.InvariantCulture);
		Assert.InRange(taken, before, DateTime.Now);
		Assert.True(texture.gameObject.activeSelf);
		// Width follows a 640:1136 ratio at height 400: 400 * 640 / 1136 = 225 in integer
		// division.
		Assert.Equal((400 * 640 / 1136, 400), (texture.width, texture.height));
		Assert.Equal("可愛いわんこがいっぱいだよ！\nいっしょにあそぼう！！", window.label.text);
		// The old url is cleared, and the share button is pointed at the saved file.
		Assert.Equal((string.Empty, folder + "/" + Path.GetFileName(file)), (share.url, share.textureUrl));
		Assert.Equal("可愛いわんこがいっぱいだよ！\n\nいっしょにあそぼう！！\n\nAndroid\nhttp://share-link.example/UK/S/hdwas\n\niOS\nhttp://share-link.example/UK/S/dgjkf\n\n#doglife_game", share.text);
		Assert.Equal("シェアする！", label.text);

		// On the iPhone the picture lands in the app's data folder.
		Application.platform = RuntimePlatform.IPhonePlayer;
		window.openFlag = false;
		b.gameObject.SendMessage("OnClick");
		TestScene.Until(() => window.openFlag);
		Assert.StartsWith(Application.persistentDataPath + "/", share.textureUrl);
	}

	[Fact]
	public void ZoomTapDoublesPictureAndNextBringsItBack() {
		TestScene.Start();
		UITexture texture = TestScene.Add<UITexture>();
		texture.transform.localPosition = new Vector3(0, 133, 0);
		GameObject filter = new GameObject("Filter");
		filter.SetActive(false);
		ScreenShotButton b = Screenshot(texture, null, null, null, null, filter);

		// The filter turns on at the tap. After 40 frames the picture is at double scale, moved to
		// y 46 and z -200.
		b.gameObject.SendMessage("TextureZoom");
		Assert.True(filter.activeSelf);
		Engine.Frames(40);
		Assert.Equal((new Vector3(0, 46, -200), Vector3.one * 2f), (texture.transform.localPosition, texture.transform.localScale));

		// The second tap starts the way back. The filter stays on until the 40 frames have run.
		b.gameObject.SendMessage("TextureZoom");
		Assert.True(filter.activeSelf);
		Engine.Frames(40);
		Assert.Equal((new Vector3(0, 133, 0), Vector3.one), (texture.transform.localPosition, texture.transform.localScale));
		Assert.False(filter.activeSelf);
	}

	[Fact]
	public void ShareHandsPictureToSheetAndReportsAction105() {
		TestScene.Start();
		GameServer server = TestScene.Server();
		// The server is stopped in finally, so a failing assertion does not leave it running.
		try {
			SaveData.instance.data.diamondPoint = 12;
			SaveData.instance.data.coinNum = 340;
			SaveData.instance.data.stageStars.AddRange(new[] { 3, 2 });
			ScreenShotShareButton share = TestScene.Add<ScreenShotShareButton>(c => { c.text = "t"; c.url = "u"; c.textureUrl = "p.png"; });
			SocialConnector.shared.Clear();

			share.gameObject.SendMessage("OnClick");
			Assert.Equal(new[] { "t|u|p.png" }, SocialConnector.shared);
			TestScene.Until(() => server.Received.Count > 0);
			GameServer.Request r = Assert.Single(server.Received);
			Assert.EndsWith("/insertUserAction", r.Path);
			Assert.Equal(Global.deviceId, r.Form["device_id"]);
			// The states are 12 diamonds, 340 coins and 3 + 2 = 5 stars.
			Assert.Equal(("12", "340", "5", "105"), (r.Form["user_state01"], r.Form["user_state02"], r.Form["user_state03"], r.Form["action_category"]));
		}
		finally {
			server.Stop();
		}
	}

	[Fact]
	public void InviteButtonOpensHeartInviteWindow() {
		TestScene.Start();
		MessageWindow heart = MainManager.instance.facebookInviteManager.heartInviteWindow;
		Assert.False(heart.openFlag);
		TestScene.Add<FacebookAppRequestButtonCustom>().SendMessage("OnClick");
		Assert.True(heart.openFlag);
	}
}
