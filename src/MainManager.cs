/*
 * Runs on the object kept across scenes and is reached through the static instance. It applies
 * language and volume settings from PlayerPrefs, plays the music and sound effects, gates ads on
 * shop flags and adds gift items to the item table. It also syncs with the server: SaveUserStatus
 * sends the local counters along with the caged dog and bed. LoadDataForcing replaces them with
 * the server's copy and reloads the title. Setting updateUserOuchiInfo queues one send for the
 * next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObveZa.MonoBehaviour.WWW.Json;

/// <summary>
/// Lives on the first scene's object and is kept across scenes: language, sound, ads, gifts and
/// the save on the server.
/// </summary>
public class MainManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; GetPlayButtonActive treats null as no ad being ready.
	/// </summary>
	public static MainManager instance;

	public const string settingLanguageKey = "SettingLanguageKey";
	public const string settingButtonLanguageKey = "SettingButtonLanguageKey";
	public const int languageJapanese = 0;
	public const int languageEnglish = 1;

	private const string BGMVolumeKey = "BGMVolume";
	private const string SEVolumeKey = "SEVolume";

	public enum SoundType {
		BuyItem,
		StageOpen,
		TimeCountDown,
	}

	public AudioSource bgm;
	public List<AudioSource> se = new List<AudioSource>();		// SoundType順

	// わんこのいるゲーム
	public bool catFlag = true;
	public bool updateUserOuchiInfo;
	public PlayButton playButton;
	public CatAtlasList catAtlasList;
	public FacebookInviteManager facebookInviteManager;

	void Awake() {
		instance = this;
		// This keeps the object, with its audio sources and settings, alive across scene loads.
		DontDestroyOnLoad(gameObject);
		playButton = GetComponent<PlayButton>();
		// The setters write the volume back, so a key that is missing gets stored as 1.
		SetBGMVolume(BGMVolume);
		SetSEVolume(SEVolume);
		ContactManager.ContactFlag = true;
	}

	// ミュートでなければBGMを流す
	void Start() {
		if (!SaveData.instance.data.muteFlag) {
			bgm.Play();
		}
	}

	// ケージのわんこが替わったらサーバーへ送る
	void Update() {
		// The flag is cleared before sending, so setting it several times within one frame still
		// sends once.
		if (updateUserOuchiInfo) {
			updateUserOuchiInfo = false;
			SaveUserStatus(SaveUserStatusFinish, SaveUserStatusFailure);
		}
	}

	//------------------------------------------------
	// 言語
	//------------------------------------------------
	public bool GetLanguageIsJapanese(bool button = false) {
		return Japanese(button);
	}

	// 保存された設定、なければ端末の言語
	public static bool Japanese(bool button = false) {
		// The device language only sets the default, and a saved value wins. On an English device
		// with 0 saved, the result is Japanese.
		int system = Application.systemLanguage == SystemLanguage.Japanese ? languageJapanese : languageEnglish;
		// Buttons use their own key, so button images can follow a different language from the
		// rest.
		return PlayerPrefs.GetInt(button ? settingButtonLanguageKey : settingLanguageKey, system) == languageJapanese;
	}

	public void AllSpriteTranslationJapanese(bool button) {
		AllSpriteTranslation(button, "_en", "_jp");
	}

	public void AllSpriteTranslationEnglish(bool button) {
		AllSpriteTranslation(button, "_jp", "_en");
	}

	// ボタン(コライダー付き)か、それ以外のスプライトの言語を入れ替える
	private void AllSpriteTranslation(bool button, string from, string to) {
		foreach (UISprite sprite in FindObjectsOfType<UISprite>()) {
			// With from "_en" and to "_jp", "play_en" becomes "play_jp"; names that do not end in
			// from are left alone.
			if (string.IsNullOrEmpty(sprite.spriteName) || !sprite.spriteName.EndsWith(from)) {
				continue;
			}
			// Having a collider is what marks a sprite as a button. With button true, only sprites
			// with a collider are changed; with false, only those without one.
			if ((sprite.GetComponent<Collider>() != null) != button) {
				continue;
			}
			sprite.spriteName = sprite.spriteName.Substring(0, sprite.spriteName.Length - from.Length) + to;
		}
	}

	//------------------------------------------------
	// サウンド
	//------------------------------------------------
	public void PlaySound(SoundType type, bool loop = false) {
		// Nothing plays while effects are muted, or when the type has no audio source at its
		// index.
		if (SaveData.instance.data.muteSEFlag || (int)type >= se.Count) {
			return;
		}
		// Each sound type has its own source, so restarting one type does not cut off another.
		se[(int)type].loop = loop;
		se[(int)type].Play();
	}

	public void StopSoundAll() {
		foreach (AudioSource source in se) {
			source.Stop();
		}
	}

	public float BGMVolume {
		get { return PlayerPrefs.GetFloat(BGMVolumeKey, 1); }
	}

	public float SEVolume {
		get { return PlayerPrefs.GetFloat(SEVolumeKey, 1); }
	}

	public void SetBGMVolume(float volume) {
		PlayerPrefs.SetFloat(BGMVolumeKey, volume);
		if (bgm != null) {
			bgm.volume = volume;
		}
	}

	public void SetSEVolume(float volume) {
		PlayerPrefs.SetFloat(SEVolumeKey, volume);
		foreach (AudioSource source in se) {
			source.volume = volume;
		}
	}

	//------------------------------------------------
	// 広告
	//------------------------------------------------
	public static bool GetPlayButtonActive(PlayButton.SpotType spot) {
		// This is false unless the instance, its PlayButton and the ad for that spot are all
		// ready.
		return instance != null && instance.playButton != null && instance.playButton.GetLoaded((int)spot);
	}

	public string GetFacebookButtonLabel() {
		return GetLanguageIsJapanese(true) ? "シェア" : "Share";
	}

	public void SetBannerAdCheck() {
		foreach (BannerAdCheck check in FindObjectsOfType<BannerAdCheck>()) {
			check.Set();
		}
	}

	// iPhoneのみ
	public void SetIOSBanner(bool show) {
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			return;
		}
		Debug.Log("iOS banner " + show);
	}

	// 広告表示中のみインタースティシャルを流す
	public void PlaySpecialAd(AdSetting setting) {
		// Nothing plays once banner ads have been turned off.
		if (!DiamondShop.BannerDisp) {
			return;
		}
		AppliPromotionPlayCustom.VideoPlay(null, SaveData.instance.data.user_id.ToString());
	}

	//------------------------------------------------
	// プレゼント
	//------------------------------------------------
	/// <summary>
	/// Adds the item to the player's table; the first one of a category goes into the cage.
	/// </summary>
	public void GetCatGift(ORMAccess.CategoryType category, int itemId, int scale) {
		ORMAccess orm = SaveData.instance.oRMAccess;
		Tbl_User_Item item = new Tbl_User_Item();
		item.category = (int)category;
		item.item_id = itemId;
		item.scale = scale;
		// state03 is the number of rows with this item number that already exist, so the first one
		// gets 0; with two rows already present, the new one gets 2.
		item.state03 = orm.GetDataItems(category).FindAll(i => i.item_id == itemId).Count;
		// The new item goes into the cage only when nothing of its category is caged yet.
		item.use_flag = (int)(orm.GetDataItemOne(category, ORMAccess.UseFlagType.Cage1) == null ? ORMAccess.UseFlagType.Cage1 : ORMAccess.UseFlagType.None);
		orm.Insert(item);
	}

	public void ApplicationQuit() {
		SaveData.instance.Save();
		Application.Quit();
	}

	//------------------------------------------------
	// サーバーへのセーブ
	//------------------------------------------------
	public void SaveUserStatus(Action<JsonOperation> success, Action<JsonOperation> failure) {
		SaveData.Data data = SaveData.instance.data;
		Tbl_User_Item cat = SaveData.instance.oRMAccess.GetDataItemOne(ORMAccess.CategoryType.Cat, ORMAccess.UseFlagType.Cage1);
		Tbl_User_Item bed = SaveData.instance.oRMAccess.GetDataItemOne(ORMAccess.CategoryType.Bed, ORMAccess.UseFlagType.Cage1);
		// The server fields go by position. The caged dog and bed are sent as their item numbers,
		// or 0 when there is none.
		Service.UpdateUserStatus(success, failure, null, "1", Global.deviceId, Global.country, data.userName,
		                         data.stageStars.Count, 0, 0, WorldManager.getStageStarsNum(WorldManager.Mode.Normal), data.level,
		                         0, 0, data.diamondPoint, data.coinNum,
		                         string.Join(",", data.stageStars), string.Empty, string.Join(",", SaveData.instance.stageStarsData.difficult), string.Join(",", ItemCounts(data)),
		                         data.notificationFlag, string.Empty, cat == null ? 0 : cat.item_id, bed == null ? 0 : bed.item_id);
	}

	// アイテム数(サーバーへ送る順)
	private static int[] ItemCounts(SaveData.Data data) {
		// This order is the order of the comma list that is sent, and LoadDataForcingSuccess reads
		// it back in the same order, so the two must change together.
		return new int[] { data.continuePoint, data.chancePoint, data.eventContinueTicket, data.hammerPoint, data.rainbowPoint,
			data.addChance, data.bombPoint, data.crossPoint, data.movePlus, data.shuffleNum };
	}

	public void SaveUserStatusFinish(JsonOperation jo) {
		UserStatus status = jo.GetJson<UserStatus>();
		// A reply with no user status leaves the save unchanged.
		if (status == null) {
			return;
		}
		SaveData.instance.data.user_id = status.user_id;
		SaveData.instance.data.resisteredId = status.resisteredId;
		SaveData.instance.Save();
	}

	public void SaveUserStatusFailure(JsonOperation jo) {
		Debug.Log("SaveUserStatus failed");
	}

	/// <summary>
	/// Writes the save on the server over the local one, puts its dog and bed into the cage and
	/// reloads the title. What the server does not keep (mutes, hearts, ...) stays this device's.
	/// </summary>
	public void LoadDataForcing() {
		// Only a success handler is passed, so nothing here runs when the request fails.
		Service.LoadUserStatusJewel12(LoadDataForcingSuccess, null, null, Global.deviceId);
	}

	private void LoadDataForcingSuccess(JsonOperation jo) {
		UserStatus status = jo.GetJson<UserStatus>();
		if (status == null) {
			return;
		}
		SaveData.Data data = SaveData.instance.data;
		data.user_id = status.user_id;
		data.resisteredId = status.resisteredId;
		// A name that is missing becomes empty rather than null.
		data.userName = status.user_name ?? string.Empty;
		data.level = status.user_state05;
		data.diamondPoint = status.user_state10;
		data.coinNum = status.user_state11;
		data.stageStars = Numbers(status.user_achieve);
		// Notifications are on only when push_flag is the string "1"; any other value turns them
		// off.
		data.notificationFlag = status.push_flag == "1";
		List<int> items = Numbers(status.user_items);
		// A short list from the server is padded with zeros up to the ten counts in ItemCounts, so
		// items[9] exists. For example, "5,2" gives continuePoint 5, chancePoint 2 and 0 for the
		// rest.
		int count = ItemCounts(data).Length;
		while (items.Count < count) {
			items.Add(0);
		}
		data.continuePoint = items[0];
		data.chancePoint = items[1];
		data.eventContinueTicket = items[2];
		data.hammerPoint = items[3];
		data.rainbowPoint = items[4];
		data.addChance = items[5];
		data.bombPoint = items[6];
		data.crossPoint = items[7];
		data.movePlus = items[8];
		data.shuffleNum = items[9];
		SaveData.instance.stageStarsData.difficult = Numbers(status.user_difficult);
		// The server keeps the caged dog in icon_id and the caged bed in user_level.
		PutInCage(ORMAccess.CategoryType.Cat, status.icon_id);
		PutInCage(ORMAccess.CategoryType.Bed, status.user_level);
		// userCatList is reloaded after the cage changes so that it matches the table.
		SaveData.instance.LoadUserCat();
		SaveData.instance.Save();
		SceneManager2.instance.Load("Title");
	}

	// その番号のアイテムをケージのものにする(持っていなければ贈り物として足す)
	private void PutInCage(ORMAccess.CategoryType category, int itemId) {
		ORMAccess orm = SaveData.instance.oRMAccess;
		// A number of 0 or below leaves this category's cage as it is.
		if (itemId <= 0) {
			return;
		}
		// When the player does not own the item, it is first added with scale 0; then the oldest
		// row with that number is caged.
		if (orm.GetDataItems(category).Find(i => i.item_id == itemId) == null) {
			GetCatGift(category, itemId, 0);
		}
		orm.PutInCage(orm.GetDataItems(category).Find(i => i.item_id == itemId));
	}

	private static List<int> Numbers(string joined) {
		List<int> list = new List<int>();
		if (!string.IsNullOrEmpty(joined)) {
			// Each comma piece goes through int.Parse, so "3,0,2" gives [3, 0, 2], and a null or
			// empty string gives an empty list.
			foreach (string s in joined.Split(',')) {
				list.Add(int.Parse(s));
			}
		}
		return list;
	}

	// サーバーのユーザー情報
	public class UserStatus {
		public int user_id;
		public string resisteredId;
		public string user_name;
		public int user_state05;
		public int user_state10;
		public int user_state11;
		public string user_achieve;
		public string user_difficult;
		public string user_items;
		public string push_flag;
		public int icon_id;						// ケージのわんこ
		public int user_level;					// ケージのベッド
	}
}
