/*
 * Tests moving a save between devices against a local test server. GetCode plays device A, which
 * uploads its save and then requests a change code; TakeOver plays a fresh device B entering that
 * code and invitation. Network failures are simulated by pointing the static JsonManager.ServerUrl
 * at Dead's closed port and back again. Sent and Post read what the server recorded. The helpers
 * restart the scene, so the SaveData checked afterwards belongs to the device played last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ObveZa.MonoBehaviour.WWW.Json;
using Server;
using UnityEngine;
using Xunit;

public class DeviceChangeTests {
	/// <summary>
	/// Stores the language choice before building the screen; the error texts are then checked in
	/// English or in Japanese.
	/// </summary>
	static DeviceChangeCode Screen(bool japanese = false) {
		PlayerPrefs.SetInt(MainManager.settingLanguageKey, japanese ? MainManager.languageJapanese : MainManager.languageEnglish);
		Func<UILabel> L = () => TestScene.Add<UILabel>();
		Func<MessageWindow> W = () => TestScene.Add<MessageWindow>();
		return TestScene.Add<DeviceChangeCode>(d => {
			d.uiInputChangeCode = TestScene.Add<UIInput>();
			d.uiInputInvitationCode = TestScene.Add<UIInput>();
			d.changeWindow = W(); d.codeWindow = W(); d.errorWindow = W();
			d.changeCodeLabel = L(); d.invitationCodeLabel = L(); d.expirationDateLabel = L(); d.errorLabel = L();
			d.changeDesLabelList = new List<UILabel> { L() };
			d.invitaionDesLabelList = new List<UILabel> { L() };
			d.exampleChangeLabel = L(); d.exampleInvitationLabel = L(); d.expirationDateDesLabel = L();
		});
	}

	// Nobody listens here.
	static string Dead() {
		// Port 0 lets the system pick a free port; stopping the listener closes it again, so
		// requests to the URL are refused.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		return url;
	}

	/// <summary>
	/// Counts recorded requests whose path ends with the given endpoint.
	/// </summary>
	static int Sent(GameServer server, string path) {
		return server.Received.Count(r => r.Path.EndsWith(path));
	}

	// Device A with 42 diamonds, 150 coins and stars 3,2,1 asks for a code: {code, invitation, expiry}.
	static string[] GetCode(GameServer server) {
		TestScene.Start();
		SaveData.instance.data.diamondPoint = 42;
		SaveData.instance.data.coinNum = 150;
		SaveData.instance.data.stageStars = new List<int> { 3, 2, 1 };
		SaveData.instance.data.muteFlag = SaveData.instance.data.muteSEFlag = true;
		MainManager.instance.GetCatGift(ORMAccess.CategoryType.Cat, 4, 0);
		MainManager.instance.GetCatGift(ORMAccess.CategoryType.Bed, 2, 0);
		DeviceChangeCode a = Screen();
		// Tapping twice still yields one save upload and one code request, as
		// OldDeviceUploadsSaveAndShowsCode checks.
		a.DeviceLoadChangeCode();
		a.DeviceLoadChangeCode();
		TestScene.Until(() => a.codeWindow.openFlag);
		return new[] { a.changeCodeLabel.text, a.invitationCodeLabel.text, a.expirationDateLabel.text };
	}

	// Device B, fresh, types both codes and taps.
	static DeviceChangeCode TakeOver(string code, string invitation, bool japanese = false) {
		TestScene.Start();
		DeviceChangeCode b = Screen(japanese);
		b.uiInputChangeCode.value = code;
		b.uiInputInvitationCode.value = invitation;
		b.DeviceExecuteDeviceChange();
		return b;
	}

	[Fact]
	public void OldDeviceUploadsSaveAndShowsCode() {
		GameServer server = TestScene.Server();
		string[] got = GetCode(server);

		// The first request is the save: diamonds go as user_state10, coins as user_state11 and
		// the stars, joined, as user_achieve.
		Dictionary<string, string> save = server.Received[0].Form;
		Assert.Equal(new[] { "42", "150", "3,2,1" }, new[] { save["user_state10"], save["user_state11"], save["user_achieve"] });
		Assert.Equal(new[] { 1, 1 }, new[] { Sent(server, "/user/updateUserStatus"), Sent(server, "/device/loadChangeCode") });
		Assert.Matches("^[0-9]{9}$", got[0]);
		Assert.NotEmpty(got[2]);
		// The invitation code shown is the registered id, and the change code is nine digits.
		Assert.Equal(SaveData.instance.data.resisteredId, got[1]);
		server.Stop();
	}

	[Fact]
	public void NewDeviceTakesOverTheSave() {
		GameServer server = TestScene.Server();
		string[] got = GetCode(server);
		DeviceChangeCode b = TakeOver(got[0], got[1]);
		string root = Cross.Android.UserData.ExternalStorageDirectory;
		// B's own dog in the cage and block sprite.
		MainManager.instance.GetCatGift(ORMAccess.CategoryType.Cat, 1, 0);
		SaveData.instance.data.blockSprite = 1;
		// The screen is destroyed once the takeover succeeds, and the game lands on Title.
		TestScene.Until(() => b == null);
		Assert.Equal("Title", Application.loadedLevelName);
		server.Stop();
		// Checked twice, the second time after restarting from the storage directory captured
		// earlier. Both times B must hold A's diamonds, coins, stars, id, dog 4 and bed 2, with
		// mute flags off, B's block sprite kept and B's own dog 1 out of the cage.
		for (int restart = 0; restart < 2; restart++) {
			SaveData.Data data = SaveData.instance.data;
			ORMAccess orm = SaveData.instance.oRMAccess;
			Assert.Equal(new object[] { 42, 150, "3,2,1", got[1], false, false, 1, 4, 2, 0 }, new object[] { data.diamondPoint, data.coinNum, string.Join(",", data.stageStars), data.resisteredId,
				data.muteFlag, data.muteSEFlag, data.blockSprite, orm.GetDataItemOne(ORMAccess.CategoryType.Cat, ORMAccess.UseFlagType.Cage1).item_id,
				orm.GetDataItemOne(ORMAccess.CategoryType.Bed, ORMAccess.UseFlagType.Cage1).item_id, orm.GetDataItem(ORMAccess.CategoryType.Cat, 1, 0).use_flag });
			TestScene.Start(root);
		}
	}

	[Fact]
	public void CodeRequestFailures() {
		GameServer server = TestScene.Server();
		string live = JsonManager.ServerUrl;
		TestScene.Start();
		DeviceChangeCode a = Screen();
		// The dead URL makes the save upload fail before any code is requested.
		JsonManager.ServerUrl = Dead();
		a.DeviceLoadChangeCode();

		// The save fails; once the server is back a later tap works.
		JsonManager.ServerUrl = live;
		TestScene.Until(() => { a.DeviceLoadChangeCode(); return a.codeWindow.openFlag; });
		Assert.False(a.errorWindow.openFlag);
		// Only the successful tap reached the code endpoint.
		Assert.Equal(1, Sent(server, "/device/loadChangeCode"));

		// The save reaches the server but the code request does not.
		a.codeWindow.Close();
		// The tap starts against the live server; switching to the dead URL right after makes the
		// code request fail.
		a.DeviceLoadChangeCode();
		JsonManager.ServerUrl = Dead();
		TestScene.Until(() => a.errorWindow.openFlag);
		Assert.Equal("Code acquisition failure.", a.errorLabel.text);
		a = Screen(true);
		JsonManager.ServerUrl = live;
		a.DeviceLoadChangeCode();
		JsonManager.ServerUrl = Dead();
		TestScene.Until(() => a.errorWindow.openFlag);
		Assert.Equal("引き継ぎコード取得に失敗しました。", a.errorLabel.text);
		server.Stop();
	}

	[Fact]
	public void TakeoverErrors() {
		GameServer server = TestScene.Server();
		string[] got = GetCode(server);

		// An empty field sends nothing; a wrong code is invalid.
		DeviceChangeCode b = TakeOver(got[0], "");
		b.uiInputChangeCode.value = "123456789";
		b.uiInputInvitationCode.value = got[1];
		b.DeviceExecuteDeviceChange();
		TestScene.Until(() => b.errorWindow.openFlag);
		Assert.Equal("Invalid code.", b.errorLabel.text);
		// Only the wrong-code attempt reached the server, carrying its change_code.
		Assert.Equal(1, Sent(server, "/device/executeDeviceChange"));
		Assert.Equal("123456789", server.Received.Last().Form["change_code"]);

		// Unreachable: no window, a later try works; the spent code is then invalid.
		string live = JsonManager.ServerUrl;
		JsonManager.ServerUrl = Dead();
		b = TakeOver(got[0], got[1]);
		JsonManager.ServerUrl = live;
		// Taps repeat until a second takeover request arrives; the test then waits for the screen
		// to be destroyed.
		TestScene.Until(() => { b.DeviceExecuteDeviceChange(); return Sent(server, "/device/executeDeviceChange") == 2; });
		TestScene.Until(() => b == null);
		Assert.False(b.errorWindow.openFlag);
		// The spent code is then refused as invalid.
		b = TakeOver(got[0], got[1], true);
		TestScene.Until(() => b.errorWindow.openFlag);
		Assert.Equal("無効なコードです。", b.errorLabel.text);
		server.Stop();

		// A server started with 0 produces codes that B reports as expired in both languages.
		server = TestScene.Server(0);
		got = GetCode(server);
		b = TakeOver(got[0], got[1], true);
		TestScene.Until(() => b.errorWindow.openFlag);
		Assert.Equal("期限の過ぎたコードです。", b.errorLabel.text);
		b = TakeOver(got[0], got[1]);
		TestScene.Until(() => b.errorWindow.openFlag);
		Assert.Equal("The code expired.", b.errorLabel.text);
		server.Stop();
	}

	static Dictionary<string, string> Post(GameServer server, Action call) {
		// Waits for at least one new request and returns the form of the first one after those
		// already recorded.
		int n = server.Received.Count;
		call();
		TestScene.Until(() => server.Received.Count > n);
		return server.Received[n].Form;
	}

	[Fact]
	public void OtherServerCalls() {
		GameServer server = TestScene.Server();
		TestScene.Start();
		// The expected strings fix each form's keys, values and order.
		Assert.Equal("[device_id, d1],[delete_flg, 0]", string.Join(",", Post(server, () => Service.UpdateUserStatusDeleteFlg(null, null, null, "d1"))));
		Assert.Equal("[facebook_id, f1],[request_id, r1],[int01, 1],[int02, 2],[int03, 3],[int04, 4],[int05, 5],[string01, a],[string02, b],[string03, c],[string04, d],[string05, e]",
			string.Join(",", Post(server, () => Service.InsertFacebook("f1", "r1", 1, 2, 3, 4, 5, "a", "b", "c", "d", "e"))));
		// UpdateFacebookUser takes the id from FB.UserId and sends request_id empty.
		FB.UserId = "fb42";
		Assert.Equal("[facebook_id, fb42],[request_id, ]", string.Join(",", Post(server, () => Service.UpdateFacebookUser())));

		// Empty name, event 0, dog and bed 0 are left out; the push flag is 1 or 0.
		string[] optional = { "user_name", "user_state08", "icon_id", "user_level", "push_flag" };
		Func<string, int, bool, int, int, Dictionary<string, string>> status = (name, eventId, push, dog, bed) =>
			Post(server, () => Service.UpdateUserStatus(null, null, null, "1", "d2", "JP", name, 3, 1.5, 0, 6, 2, 0, eventId, 42, 150, "", "", "", "", push, "", dog, bed));
		// With an empty name, event 0 and dog and bed 0, push_flag is the only optional field
		// sent, as 0.
		Dictionary<string, string> form = status("", 0, false, 0, 0);
		Assert.Equal(new[] { "0" }, optional.Where(form.ContainsKey).Select(k => form[k]));
		// With all of them set, the fields carry the name, the event, the dog, the bed and push 1.
		form = status("Pochi", 9, true, 4, 2);
		Assert.Equal(new[] { "Pochi", "9", "4", "2", "1" }, optional.Select(k => form[k]));
		server.Stop();
	}
}
