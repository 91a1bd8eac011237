/*
 * Tests the settings panel, the name input window and the contact form, each on a fresh test
 * scene. A test builds a Setting whose Unity object fields are filled by reflection, lets one
 * frame run, then sends button messages by name and checks sprites, labels, save data and audio. F
 * reads private fields, Rows sums up the nine label sprites, and Layout sums up row positions and
 * visibility. Restarting the scene on the same device root reloads saved data, so a test can check
 * what was persisted.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestScene;

public class SettingTests {
	/// <summary>
	/// Covers public and non-public instance members, so that private serialized fields can be read
	/// and set.
	/// </summary>
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Reads a field by name, private ones included, and casts it. A misspelt name makes GetField
	/// return null and fails with a null reference rather than a clear message.
	/// </summary>
	static T F<T>(object o, string name) { return (T)o.GetType().GetField(name, All).GetValue(o); }

	// Each object or component field gets its own object.
	static void Fill(Component c) {
		// IsSubclassOf leaves out fields typed as UnityEngine.Object itself. AddComponent is built
		// generically at runtime because the field type is only known by reflection.
		foreach (FieldInfo f in c.GetType().GetFields(All).Where(f => f.FieldType.IsSubclassOf(typeof(UnityEngine.Object))))
			f.SetValue(c, f.FieldType == typeof(GameObject) ? new GameObject(f.Name) : typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(f.FieldType).Invoke(new GameObject(f.Name), null));
	}


	/// <summary>
	/// The rows are added inside the setup callback, so they are already in contentsList during the
	/// frame that follows.
	/// </summary>
	static Setting Panel(params Setting.Contents[] rows) {
		Setting panel = TestScene.Add<Setting>(s => { Fill(s); s.contentsList.AddRange(rows); });
		Engine.Frame();
		return panel;
	}

	static string Rows(Setting s) {
		// The order of names here fixes the order of the numbers in the expected strings. Each
		// number is the label sprite name with its first 11 characters removed.
		return string.Join(",", "lifeNotification babyNotification pushNotification language buttonLanguage nameInput catName help blockSprite".Split(' ')
			.Select(n => F<UISprite>(s, n + "Label").spriteName.Substring(11)));
	}


	// Sends each message as the panel's buttons do.
	static void Tap(Setting s, params string[] m) {
		// Messages are delivered in the order given, and each one runs to its end before the next
		// is sent.
		foreach (string x in m)
			s.SendMessage(x);
	}

	[Fact]
	public void PanelStartLanguagesAndVolumes() {
		// A new device root, so the later Start on the same root reads back what this test saved.
		string device = TestScene.NewDevice();
		TestScene.Start(device);
		Language(true, true);
		SaveData.instance.data.muteFlag = true;
		SaveData.instance.data.blockSprite = 1;
		MainManager.instance.SetSEVolume(0.3f);
		Setting s = Panel();
		// Setup is Japanese text and buttons, sound muted, block sprite 1 and SE volume 0.3, and
		// the panel reflects all of it on its first frame.
		Assert.Equal("5,19,21,11,9,13,15,17,23", Rows(s));
		Assert.True(s.nameInputButtonLabel.text == "確認・変更" && s.deviceChangeCodeTitleLabel.text == "データ引き継ぎ");
		Assert.True(!On(s.SoundCheckSprite) && On(s.ColorCheckSprite) && On(s.LanguageJpCheckSprite) && F<UIProgressBar>(s, "seVolume").value == 0.3f);
		// A sprite without a Collider follows the text language. The one below, which has a
		// Collider, follows the button language.
		UISprite text = TestScene.Add<UISprite>(x => x.spriteName = "a_jp");
		UISprite button = TestScene.Add<UISprite>(x => { x.spriteName = "b_jp"; x.gameObject.AddComponent<Collider>(); });
		Tap(s, "SetEnLanguage");
		Assert.Equal("3,18,20,10,8,12,14,16,22", Rows(s));
		Assert.True(text.spriteName == "a_en" && button.spriteName == "b_jp" && s.nameInputButtonLabel.text == "確認・変更" && On(s.LanguageEnCheckSprite));
		Assert.StartsWith("Game data", s.deviceChangeCodeTitleLabel.text);
		// Sending SetEnLanguage again while English is already set leaves this sprite as "a_jp",
		// so only a change of language swaps sprites.
		text.spriteName = "a_jp";
		Tap(s, "SetEnLanguage", "SetEnButtonLanguage");
		Assert.True(text.spriteName == "a_jp" && button.spriteName == "b_en" && s.nameInputButtonLabel.text == "Change");

		// The sliders are wired by hand, so setting their values goes through the panel's volume
		// setters.
		UIProgressBar bgm = F<UIProgressBar>(s, "bgmVolume"), se = F<UIProgressBar>(s, "seVolume");
		bgm.onChange.Add(s.SetBGMVolume);
		se.onChange.Add(s.SetSEVolume);
		bgm.value = 0.25f;
		se.value = 0.75f;
		SaveData.instance.Save();
		// The reload shows both volumes were saved. BGM does not play because muteFlag, set to
		// true above, was saved too.
		TestScene.Start(device);
		Assert.True(MainManager.instance.bgm.volume == 0.25f && MainManager.instance.se.All(a => a.volume == 0.75f) && !MainManager.instance.bgm.isPlaying);
	}

	/// <summary>
	/// The second argument sets catOnly.
	/// </summary>
	static Setting.Contents Row(float y, bool dog = false, bool delete = false) {
		GameObject col = new GameObject("row");
		col.transform.localPosition = new Vector3(0, y, 0);
		return new Setting.Contents { col = col, catOnly = dog, delete = delete };
	}

	static string Layout(Setting s) {
		// Each row appears as its y, prefixed with "x" when its GameObject is inactive.
		return string.Join(" ", s.contentsList.Select(r => (r.col.activeSelf ? "" : "x") + r.col.transform.localPosition.y));
	}

	[Fact]
	public void RowPackingClosesGapsOnce() {
		TestScene.Start();
		MainManager.instance.catFlag = false;
		// The catOnly row at 0 and the delete row at -250 are hidden and keep their places. The
		// row at -100 moves up 100 to 0, and the row at -300 moves up 250 to -50.
		Setting s = Panel(Row(0, true), Row(-100), Row(-250, false, true), Row(-300));
		Assert.Equal("x0 0 x-250 -50", Layout(s));
		// Two language switches relayout nothing, so the gaps are closed only on the first layout.
		Tap(s, "SetEnLanguage", "SetJpLanguage");
		Assert.Equal("x0 0 x-250 -50", Layout(s));

		TestScene.Start();
		// After a fresh Start the catOnly row stays visible. Only the delete row is hidden, and
		// the last row moves up 150, from -300 to -150.
		s = Panel(Row(0), Row(-100, true), Row(-250, false, true), Row(-300));
		Assert.Equal("0 -100 x-250 -150", Layout(s));
	}

	[Fact]
	public void TogglesFollowFlagsUnlessFading() {
		TestScene.Start();
		Setting s = Panel();
		MainManager m = MainManager.instance;
		SaveData.Data d = SaveData.instance.data;
		// An SE is playing, so the test can see that muting SE stops it.
		m.se[0].Play();
		Assert.True(m.bgm.isPlaying);
		Tap(s, "ToggleMute");
		Assert.True(!m.bgm.isPlaying && !On(s.SoundCheckSprite));
		// The second ToggleMute undoes the first, and every other toggle is sent once.
		Tap(s, "ToggleMute", "ToggleMuteSE", "ToggleNotification", "ToggleBabyNotification", "TogglePushNotification", "ToggleNameDisp", "SetColorBlockSprite");
		Assert.True(m.bgm.isPlaying && !m.se[0].isPlaying && !On(s.SECheckSprite) && GrowthPushComponent.registered);
		Assert.True(!On(s.lifeNotificationCheckSprite) && On(s.babyNotificationCheckSprite) && On(s.pushNotificationCheckSprite) && !On(s.nameDispCheckSprite) && On(s.ColorCheckSprite));
		Assert.True(PlayerPrefs.GetInt("SettingNameDispKey") == 0 && d.blockSprite == 1);
		Tap(s, "TogglePushNotification");
		Assert.False(GrowthPushComponent.registered || On(s.pushNotificationCheckSprite));
		// Changing the flag directly, with no tap, still updates the check sprite after one frame.
		d.muteSEFlag = false;
		Engine.Frame();
		Assert.True(On(s.SECheckSprite));
		// While settingLogoFade is set, taps still change data (blockSprite drops to 0), but the
		// sprites are not refreshed. SE stays shown on, name display stays unchecked after a
		// second toggle, and color stays checked.
		s.settingLogoFade = d.muteSEFlag = true;
		Tap(s, "ToggleNameDisp", "SetNormalBlockSprite");
		Engine.Frame();
		Assert.True(On(s.SECheckSprite) && !On(s.nameDispCheckSprite) && On(s.ColorCheckSprite) && d.blockSprite == 0);
	}

	[Fact]
	public void LinksContactIdAndNameWindow() {
		TestScene.Start();
		Language(false, false);
		// The list is cleared so that Single below sees only the privacy link.
		Application.openedUrls.Clear();
		Setting s = Panel();
		UILabel id = F<UILabel>(s, "contactIDLabel"), des = F<UILabel>(s, "desLabel"), button = F<UILabel>(s, "contactButtonLabel");
		// Before an ID is registered, the description label stays empty.
		Assert.Equal("", des.text);
		SaveData.instance.data.resisteredId = "42";
		Engine.Frame();
		Assert.True(id.text == "42" && des.text == "・ Contact ID" && button.text == "Contact");
		NameInputWindow w = s.nameInputWindow;
		w.input = TestScene.Add<UIInput>();
		SaveData.instance.data.userName = "Taro";
		Tap(s, "SetJpLanguage", "OpenPlivacyPolicy", "OpenNameInputWindow");
		Engine.Frame();
		// Opening the window copies the saved user name into its input.
		Assert.True(des.text == "・ お問い合わせID" && button.text == "お問い合わせ" && w.openFlag && w.input.value == "Taro");
		Assert.Equal("http://privacy.example/policy.html", Application.openedUrls.Single());
		// A name made only of spaces is refused. The window stays open and the saved name is
		// unchanged.
		w.input.value = " ";
		w.SaveName();
		Assert.True(w.openFlag && SaveData.instance.data.userName == "Taro");
		// A name padded with spaces is accepted and the window closes. The request below shows the
		// name was stored without the padding.
		w.input.value = " Hanako ";
		w.SaveName();
		Assert.False(w.openFlag);
		Server.GameServer server = TestScene.Server();
		// Restarting on this root reloads the saved name before SaveUserStatus sends it.
		TestScene.Start(Cross.Android.UserData.ExternalStorageDirectory);
		MainManager.instance.SaveUserStatus(null, null);
		TestScene.Until(() => server.Received.Count > 0);
		server.Stop();
		Assert.Equal("Hanako", server.Received[0].Form["user_name"]);
	}

	[Fact]
	public void ContactFormChecksAddressAndOpensMail() {
		TestScene.Start();
		Language(true, false);
		Application.openedUrls.Clear();
		// The label is filled before the first frame with Japanese example text. The assertion
		// below finds it replaced by the English example.
		ContactManager c = TestScene.Add<ContactManager>(x => { Fill(x); F<UILabel>(x, "gmailLabel").text = "例：etc@gmail.com"; });
		GameObject contact = F<GameObject>(c, "contactButton");
		UILabel gmail = F<UILabel>(c, "gmailLabel"), shown = F<UILabel>(c, "popupLabel"), des = F<UILabel>(c, "desLabel"), error = F<UILabel>(c, "errorLabel");
		Assert.Equal("Purchase,Bug report,Other,e.g.：etc@gmail.com", string.Join(",", F<UIPopupList>(c, "popupList").items) + "," + gmail.text);
		Engine.Frame();
		// The form is read as it was after its first frame: the first popup item is shown and the
		// contact button is active.
		c.gameObject.SetActive(false);
		Assert.True(shown.text == "Purchase" && contact.activeSelf);
		// The example text, an empty string and an address with nothing before "@" are all
		// refused. The error is shown, the description is hidden, and no URL is opened.
		foreach (string wrong in new[] { "e.g.：etc@gmail.com", "", "@abc" }) {
			gmail.text = wrong;
			c.OpenMailer();
		}
		Assert.True(!On(des) && On(error) && error.text == "Gmailを入力してね！" && Application.openedUrls.Count == 0);
		// An address without a domain gets "@gmail.com" appended in the input field.
		gmail.text = "taro";
		c.OpenMailer();
		Assert.Equal("taro@gmail.com", F<UIInput>(c, "gmailInput").value);
		// The mail below still carries the address held in the input, not this label text.
		gmail.text = "taro@yahoo.co.jp";
		c.SetText();
		SaveData.instance.data.resisteredId = "42";
		shown.text = "Other";
		c.OpenMailer();
		// The expected body is a fixed template followed by the address, registered ID, app
		// version, OS, device model and system language. Subject and body are each URL-escaped
		// into a mailto link.
		string body = "ご自由に入力してください。\n・\n\n---------以下の内容はそのままで---------\n\nGmail    : taro@gmail.com\nID       : 42\nVer      : 1.5.6\nOS       : "
			+ SystemInfo.operatingSystem + "\nDevice   : " + SystemInfo.deviceModel + "\nLanguage : " + Application.systemLanguage + "\n";
		Assert.Equal("mailto:support@contact.example?subject=" + Uri.EscapeDataString("Dog Life 【Other】") + "&body=" + Uri.EscapeDataString(body), Application.openedUrls.Last());
	}
}
