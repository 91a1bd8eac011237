/*
 * Drives a settings screen: on Start it localizes label sprites and texts, compacts the list of
 * setting rows, and sets each check mark and volume slider from saved state. Each Toggle or Set
 * method flips or writes one value in SaveData, PlayerPrefs or MainManager, then redraws that
 * option's check marks. Update redraws every check mark and the contact ID each frame, so changes
 * made elsewhere show up too. The redraw methods all do nothing while settingLogoFade is true.
 */
using UnityEngine;
using System.Collections.Generic;

public class Setting : MonoBehaviour {
	/// <summary>
	/// Serializable so each row's fields can be edited per entry in the inspector list.
	/// </summary>
	[System.Serializable]
	public class Contents {
		public GameObject col;
		public bool catOnly;
		public bool androidOnly;
		public bool delete;
		/// <summary>
		/// Offset from the previous list entry's object. InitSetting overwrites it with the
		/// measured offset before rows are repositioned.
		/// </summary>
		public Vector3 distance;
	}

	public UISprite settingLogo;
	public bool settingLogoFade;
	/// <summary>
	/// Rows in their on-screen order. InitSetting hides some rows and moves the later visible ones
	/// up to close the gaps.
	/// </summary>
	public List<Contents> contentsList = new List<Contents>();

	public MessageWindow window;
	
	public GameObject Filter;
	public UISprite	lifeNotificationLabel;
	public UISprite	babyNotificationLabel;
	public UISprite	pushNotificationLabel;
	public UISprite	seLabel;
	public UISprite	languageLabel;
	public UISprite	blockSpriteLabel;
	public UISprite	nameInputLabel;
	public UILabel	nameInputButtonLabel;
	public UISprite	helpLabel;
	public UISprite	buttonLanguageLabel;
	public UISprite	catNameLabel;
	public NameInputWindow nameInputWindow;
	
	public UILabel deviceChangeCodeTitleLabel;
	public UILabel deviceChangeCodeDesLabel;
	/// <summary>
	/// Set on the first InitSetting call, so the row layout pass runs at most once, even though the
	/// language setters call InitSetting again.
	/// </summary>
	private bool create  = false;
	[SerializeField]
	private UILabel desLabel;
	[SerializeField]
	private UILabel contactIDLabel;
	[SerializeField]
	private UILabel contactButtonLabel;

	// サウンドチェック用
	public UISprite SoundCheckSprite;
	public UISprite SECheckSprite;
	public UISprite lifeNotificationCheckSprite;
	public UISprite babyNotificationCheckSprite;
	public UISprite pushNotificationCheckSprite;
	public UISprite nameDispCheckSprite;
	public UISprite LanguageJpCheckSprite;
	public UISprite LanguageEnCheckSprite;
	public UISprite ButtonLanguageJpCheckSprite;
	public UISprite ButtonLanguageEnCheckSprite;
	public UISprite NormalCheckSprite;
	public UISprite ColorCheckSprite;

	[SerializeField]
	private UIProgressBar bgmVolume;
	[SerializeField]
	private UIProgressBar seVolume;

	// Use this for initialization
	void Start () {
		InitSetting();
		InitLanguage();
		InitButtonLanguage();
		InitBlockSprite();
		InitVolume();
	}
	
	void InitSetting() {
		// GetLanguageIsJapanese(false) reads the main language, the one SetJp/EnLanguage write.
		// The argument true reads the button language.
		if(MainManager.instance.GetLanguageIsJapanese(false)){
			lifeNotificationLabel.spriteName = "tx_setting_5";
			babyNotificationLabel.spriteName = "tx_setting_19";
			pushNotificationLabel.spriteName = "tx_setting_21";
			languageLabel.spriteName = "tx_setting_11";
			buttonLanguageLabel.spriteName = "tx_setting_9";
			nameInputLabel.spriteName = "tx_setting_13";
			catNameLabel.spriteName = "tx_setting_15";
			helpLabel.spriteName = "tx_setting_17";
			blockSpriteLabel.spriteName = "tx_setting_23";
		}else{
			lifeNotificationLabel.spriteName = "tx_setting_3";
			babyNotificationLabel.spriteName = "tx_setting_18";
			pushNotificationLabel.spriteName = "tx_setting_20";
			languageLabel.spriteName = "tx_setting_10";
			buttonLanguageLabel.spriteName = "tx_setting_8";
			nameInputLabel.spriteName = "tx_setting_12";
			catNameLabel.spriteName = "tx_setting_14";
			helpLabel.spriteName = "tx_setting_16";
			blockSpriteLabel.spriteName = "tx_setting_22";
		}
		
		// Only these three sprites are resized to the new sprite's native size; the other labels
		// keep their size after the swap.
		lifeNotificationLabel.MakePixelPerfect();
		babyNotificationLabel.MakePixelPerfect();
		pushNotificationLabel.MakePixelPerfect();

		if(MainManager.instance.GetLanguageIsJapanese(true)){
			nameInputButtonLabel.text = "確認・変更";
		}else{
			nameInputButtonLabel.text = "Change";
		}

		InitChangeDeviceCodeText();

		if (!this.create) {
			this.create = true;
			bool _android = false;
			bool _delete = false;
			for (int i = 0, max = this.contentsList.Count; i < max; i++) {
				if (this.contentsList [i] == null)
					continue;
				if (this.contentsList [i].delete) {
					_delete = true;
					continue;
				}
			}

			// The layout pass continues only when catFlag is false or some row has delete set.
			// Otherwise no row is hidden, so the authored positions are kept.
			if (!(MainManager.instance.catFlag == false || _android == true || _delete == true))
				return;

			// Records each row's offset from the entry just before it, using the authored
			// positions. This must finish before the loop below moves anything. If entry i-1 is
			// null, row i keeps its serialized distance.
			for (var i = this.contentsList.Count - 1; 0 < i; i--) {
				if (this.contentsList [i] == null)
					continue;
				if (this.contentsList [i - 1] != null) {
					this.contentsList [i].distance = this.contentsList [i].col.transform.localPosition
                        - this.contentsList [i - 1].col.transform.localPosition;
				}
			}

			int latest_index = 0;
			bool is_first = true;
			// Hidden rows are deactivated. Each visible row is placed at the last visible row's
			// position plus its own recorded offset. Example: rows at y 0, -100 and -200 with row
			// 1 hidden. Row 2's distance is -100, so it moves to 0 + -100 = -100.
			for (int i = 0, max = this.contentsList.Count; i < max; i++) {
				if (this.contentsList [i] == null)
					continue;
				if ((this.contentsList [i].catOnly && MainManager.instance.catFlag == false) ||
						(this.contentsList [i].androidOnly && _android != false) 
						|| this.contentsList [i].delete) {
					this.contentsList [i].col.SetActive (false);
				} else {
					// latest_index is still 0 here, so the first visible row takes entry 0's
					// position, the top slot. This is a no-op when entry 0 itself is visible.
					if (is_first) {
						is_first = false;
                        this.contentsList [i].col.transform.localPosition = this.contentsList [latest_index].col.transform.localPosition;
					}
					else if (i != latest_index) {
						if (this.contentsList [latest_index] != null)
							this.contentsList [i].col.transform.localPosition =
							this.contentsList [latest_index].col.transform.localPosition + this.contentsList [i].distance;
					}
					latest_index = i;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// These redraws run every frame, so check marks follow the saved values even when
		// something else changes them.
		MuteButtonSpriteUpdate();
		MuteSEButtonSpriteUpdate();
		LifeNotificationSpriteUpdate();
		BabyNotificationSpriteUpdate();
		PushNotificationSpriteUpdate();
		NameDispSpriteUpdate();
		UpdateContactID();
	}

	/// <summary>
	/// Playback follows the new flag: unmuting plays the BGM and muting stops it.
	/// </summary>
	void ToggleMute() {
		SaveData.instance.data.muteFlag = !SaveData.instance.data.muteFlag;
		MuteButtonSpriteUpdate();

		if(!SaveData.instance.data.muteFlag){
			MainManager.instance.bgm.Play();
		}else{
			MainManager.instance.bgm.Stop();
		}
	}
	
	void MuteButtonSpriteUpdate() {
		if (settingLogoFade)
			return;

		if(SaveData.instance.data.muteFlag == false){
			if(!SoundCheckSprite.gameObject.activeSelf){
				SoundCheckSprite.gameObject.SetActive(true);
			}
		}else{
			if(SoundCheckSprite.gameObject.activeSelf){
				SoundCheckSprite.gameObject.SetActive(false);
			}
		}
	}

	void ToggleMuteSE() {
		SaveData.instance.data.muteSEFlag = !SaveData.instance.data.muteSEFlag;
		MuteSEButtonSpriteUpdate();

		// Only muting acts at once, by stopping every playing sound. Unmuting just lets later
		// sounds play.
		if(SaveData.instance.data.muteSEFlag){
			MainManager.instance.StopSoundAll();
		}
	}
	
	void MuteSEButtonSpriteUpdate() {
		if (settingLogoFade)
			return;

		if(SaveData.instance.data.muteSEFlag == false){
			if(!SECheckSprite.gameObject.activeSelf){
				SECheckSprite.gameObject.SetActive(true);
			}
		}else{
			if(SECheckSprite.gameObject.activeSelf){
				SECheckSprite.gameObject.SetActive(false);
			}
		}
	}

	void ToggleNotification() {
		SaveData.instance.data.notificationFlag = !SaveData.instance.data.notificationFlag;
		LifeNotificationSpriteUpdate();
	}
	
	void LifeNotificationSpriteUpdate() {
		if (settingLogoFade)
			return;

		// Unlike the other notification check marks, this one is shown when its flag is false.
		lifeNotificationCheckSprite.gameObject.SetActive(SaveData.instance.data.notificationFlag == false);
	}

	void ToggleBabyNotification() {
		SaveData.instance.data.babyNotificationFlag = !SaveData.instance.data.babyNotificationFlag;
		BabyNotificationSpriteUpdate();
	}

	void BabyNotificationSpriteUpdate() {
		if (settingLogoFade)
			return;
		
		babyNotificationCheckSprite.gameObject.SetActive(SaveData.instance.data.babyNotificationFlag == true);
	}

	void TogglePushNotification() {
		SaveData.instance.data.pushNotificationFlag = !SaveData.instance.data.pushNotificationFlag;
		PushNotificationSpriteUpdate();

		// Called after the flag is flipped, so the push component sees the new value.
		GrowthPushComponent.ChangeNotificationFlag();
	}

	void PushNotificationSpriteUpdate() {
		if (settingLogoFade)
			return;
		
		pushNotificationCheckSprite.gameObject.SetActive(SaveData.instance.data.pushNotificationFlag == true);
	}

	// NAME表示
	public static bool SettingNameDispFlag {
		get {
			int value = PlayerPrefs.GetInt( SettingNameDispKey, 1 );
			return (value == 1) ? true : false;
		}
		
		set {
			PlayerPrefs.SetInt( SettingNameDispKey, value ? 1 : 0 );
		}
	}
	const string SettingNameDispKey = "SettingNameDispKey";
	
	void ToggleNameDisp() {
		SettingNameDispFlag = !SettingNameDispFlag;
		NameDispSpriteUpdate();
	}
	
	void NameDispSpriteUpdate() {
		if (settingLogoFade)
			return;
		
		nameDispCheckSprite.gameObject.SetActive(SettingNameDispFlag == true);
	}

	void InitLanguage() {
		LanguageSpriteUpdate();
	}
	
	/// <summary>
	/// Returns early if Japanese is already selected. Otherwise it saves the choice, retranslates
	/// every sprite, reapplies this screen's labels through InitSetting and moves the check marks.
	/// </summary>
	void SetJpLanguage() {
		if(MainManager.instance.GetLanguageIsJapanese(false))
			return;
		
		PlayerPrefs.SetInt(MainManager.settingLanguageKey, MainManager.languageJapanese);
		
		MainManager.instance.AllSpriteTranslationJapanese(false);
		InitSetting();
		LanguageSpriteUpdate();
		
	}

	void SetEnLanguage() {
		if(!MainManager.instance.GetLanguageIsJapanese(false))
			return;
		
		PlayerPrefs.SetInt(MainManager.settingLanguageKey, MainManager.languageEnglish);
		
		MainManager.instance.AllSpriteTranslationEnglish(false);
		InitSetting();
		LanguageSpriteUpdate();
	}

	void LanguageSpriteUpdate() {
		if (settingLogoFade)
			return;

		if(MainManager.instance.GetLanguageIsJapanese(false)){
			if(!LanguageJpCheckSprite.gameObject.activeSelf){
				LanguageJpCheckSprite.gameObject.SetActive(true);
			}
			if(LanguageEnCheckSprite.gameObject.activeSelf){
				LanguageEnCheckSprite.gameObject.SetActive(false);
			}
		}else{
			if(LanguageJpCheckSprite.gameObject.activeSelf){
				LanguageJpCheckSprite.gameObject.SetActive(false);
			}
			if(!LanguageEnCheckSprite.gameObject.activeSelf){
				LanguageEnCheckSprite.gameObject.SetActive(true);
			}
		}
	}

	void InitButtonLanguage() {
		ButtonLanguageSpriteUpdate();
	}
	
	/// <summary>
	/// Same flow as SetJpLanguage, but for the button language key and the true variant of the
	/// translation and language calls.
	/// </summary>
	void SetJpButtonLanguage() {
		if(MainManager.instance.GetLanguageIsJapanese(true))
			return;
		
		PlayerPrefs.SetInt(MainManager.settingButtonLanguageKey, MainManager.languageJapanese);
		
		MainManager.instance.AllSpriteTranslationJapanese(true);
		InitSetting();
		ButtonLanguageSpriteUpdate();
		
	}
	
	void SetEnButtonLanguage() {
		if(!MainManager.instance.GetLanguageIsJapanese(true))
			return;
		
		PlayerPrefs.SetInt(MainManager.settingButtonLanguageKey, MainManager.languageEnglish);
		
		MainManager.instance.AllSpriteTranslationEnglish(true);
		InitSetting();
		ButtonLanguageSpriteUpdate();
	}
	
	void ButtonLanguageSpriteUpdate() {
		if (settingLogoFade)
			return;
		
		if(MainManager.instance.GetLanguageIsJapanese(true)){
			if(!ButtonLanguageJpCheckSprite.gameObject.activeSelf){
				ButtonLanguageJpCheckSprite.gameObject.SetActive(true);
			}
			if(ButtonLanguageEnCheckSprite.gameObject.activeSelf){
				ButtonLanguageEnCheckSprite.gameObject.SetActive(false);
			}
		}else{
			if(ButtonLanguageJpCheckSprite.gameObject.activeSelf){
				ButtonLanguageJpCheckSprite.gameObject.SetActive(false);
			}
			if(!ButtonLanguageEnCheckSprite.gameObject.activeSelf){
				ButtonLanguageEnCheckSprite.gameObject.SetActive(true);
			}
		}
	}

	void InitBlockSprite() {
		BlockSpriteUpdate();
	}
	
	void SetNormalBlockSprite() {
		SaveData.instance.data.blockSprite = 0;
		
		BlockSpriteUpdate();
	}
	
	void SetColorBlockSprite() {
		SaveData.instance.data.blockSprite = 1;
		
		BlockSpriteUpdate();
	}
	
	void BlockSpriteUpdate() {
		if (settingLogoFade)
			return;

		// blockSprite 0 selects the normal check mark; any other value selects the color one.
		bool flag = SaveData.instance.data.blockSprite == 0;
		
		NormalCheckSprite.gameObject.SetActive(flag);
		ColorCheckSprite.gameObject.SetActive(!flag);
	}

	void Open() {
		// Only sets the flag on the MessageWindow; it does not open the window directly.
		window.openFlag = true;
	}

	void Close() {
		window.openFlag = false;
	}

	void OpenPlivacyPolicy() {
		Application.OpenURL("http://privacy.example/policy.html");
	}

	void InitChangeDeviceCodeText()
	{
		if (MainManager.instance.GetLanguageIsJapanese(false))
		{
			deviceChangeCodeTitleLabel.text = "データ引き継ぎ";
			deviceChangeCodeDesLabel.text =  "機種変更を行う際に、ゲームデータを引き継いでプレイすることができます。";
		}
		else
		{
			deviceChangeCodeTitleLabel.text = "Game data at device change";
			deviceChangeCodeDesLabel.text = "Game data is preserved. User can continue playing after changing device model!";
		}

	}
	void OpenNameInputWindow() {
		nameInputWindow.Open();
	}

	/// <summary>
	/// Called every frame. When no registered ID exists, the ID text is cleared but desLabel keeps
	/// whatever text it had last.
	/// </summary>
	void UpdateContactID()
	{
		if (SaveData.instance != null && SaveData.instance.data != null && !string.IsNullOrEmpty (SaveData.instance.data.resisteredId))
		{
			this.contactIDLabel.text = SaveData.instance.data.resisteredId;
			this.desLabel.text = MainManager.instance.GetLanguageIsJapanese(false) ?
				"・ お問い合わせID" : "・ Contact ID";
		}
		else
		{
			this.contactIDLabel.text = string.Empty;

		}
		this.contactButtonLabel.text = MainManager.instance.GetLanguageIsJapanese(false) ? "お問い合わせ" : "Contact";

	}

	/// <summary>
	/// Each slider is optional and skipped when unassigned. The ones present start at MainManager's
	/// current volumes.
	/// </summary>
	private void InitVolume()
	{
		if (this.bgmVolume != null)
		{
			this.bgmVolume.value = MainManager.instance.BGMVolume;
		}
		
		if (this.seVolume != null)
		{
			this.seVolume.value = MainManager.instance.SEVolume;
		}
	}

	/// <summary>
	/// UIProgressBar.current is the slider raising the current change notification in NGUI, so this
	/// only has a value to read when called from such a callback.
	/// </summary>
	public void SetBGMVolume()
	{
		MainManager.instance.SetBGMVolume(UIProgressBar.current.value);
	}
	
	public void SetSEVolume()
	{
		MainManager.instance.SetSEVolume(UIProgressBar.current.value);
	}
}
