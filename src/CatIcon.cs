/*
 * Drives one cat icon, either in the cage's cat selection grid or in a skill list. Each frame,
 * Update turns drag scrolling on or off, pulses the heart around its base size, greys icons that
 * cannot be paired while pairing mode is on, and then refreshes the skill texts and cooldown.
 * SelectCat routes a tap by state: a locked icon shows a description or a purchase prompt, useFlag
 * -2 starts an open request, pairing mode toggles this icon in the select window's two-slot
 * pairing list, and any other tap asks the cage to switch to this cat.
 */
using UnityEngine;

/// <summary>
/// 猫アイコンクラス
/// </summary>
public class CatIcon : MonoBehaviour
{
    public CageManager		cageManager;		// ゲームマネージャー
    public CatManager		catManager;			// 猫マネージャー
    public UIDragScrollView	dragContents;		// ドラッグスクロールビュー
	public UISprite			iconSprite;			// アイコンスプライト
	public UISprite			checkSprite;		// チェックスプライト
	public UISprite			heartSprite;		// ハートスプライト
	public UISprite			lockSprite;			// 鍵スプライト
	public UISprite			babySprite;			// 赤ちゃんスプライト
	public UISprite			loveSprite;			// 愛情度スプライト
	public UISprite			loveMeterSprite;	// 愛情度ゲージスプライト
	public UILabel			loveMaxLabel;		// 愛情度MAXラベル
	public UILabel			nameLabel;			// 名前ラベル
	/// <summary>
	/// Tap routing values used below: -2 sends the tap to CatOpenCommunication, and -3 or -4 refuse
	/// a switch with the mixing message.
	/// </summary>
	public int				useFlag;			// 使用済みフラグ
	/// <summary>
	/// Captured once in Start, so Start must run before Update scales the heart. Update then adds
	/// the select window's shared heartScale offset to this base, so every heart pulses around its
	/// authored size instead of growing without bound.
	/// </summary>
	public Vector3			defaultHeartScale;	// ハート標準サイズ

	// ねこスキル関連
	public CatSkillSelectWindow		catSkillSelectWindow;
	public CatSkillUnlockWindow		catSkillUnlockWindow;
	public UILabel		skillNormalLabel;	// スキルの通常能力テキスト
	public UILabel		skillScoreLabel;	// スキルのスコア時能力テキスト

	public GameObject	skillRestTimeObject;	// スキルクールタイム表示オブジェクト
	public UILabel		skillRestTimeLabel;	// スキルクールタイムテキスト

	/// <summary>
	/// When true, drag scrolling stays enabled even while the status window is open.
	/// </summary>
	public bool skill;							// スキル購入専用
	public Mst_Cat mstCat;						// スキル購入専用
	public Tbl_User_Item item;					// スキル保有状態
	public UISprite skillLockSprite;			// スキルロック
	public GameObject skillLockObject;			// スキルロックオブジェクト
	public GameObject baloon;					// スキルフキダシ

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		defaultHeartScale = heartSprite.transform.localScale;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// ドラッグスクロールビューの更新
		dragContents.enabled = (cageManager != null && !cageManager.catStatusWindow.catStatusWindow.openFlag) || skill;

		// ハートの更新
		if(heartSprite.gameObject.activeSelf)
		{
			// Heart visibility also marks the icon as chosen for pairing, so only chosen icons
			// pulse.
			heartSprite.transform.localScale = defaultHeartScale + cageManager.catSelectWindow.heartScale;
		}
	
		// アイコンの色を更新
		if(!lockSprite.gameObject.activeSelf)
		{
			// In pairing mode, only cats with scale of at least 1.0 and a visible love sprite can
			// be picked. The same test guards the tap in SelectCat, so the grey colour matches
			// what is clickable.
			if(cageManager != null && cageManager.catSelectWindow.couplingFlag)
			{
				if(catManager.scale >= 1.0f && loveSprite.gameObject.activeSelf)
				{
					iconSprite.color = Color.white;
				}
				else
				{
					iconSprite.color = Color.grey;
				}
			}
			else
			{
				iconSprite.color = Color.white;
			}
		}

		// ねこスキルの更新
		UpdateSkill();
	}

	/// <summary>
	/// 猫アイコン - 猫を選択
	/// </summary>
	public void SelectCat()
	{
		// ステータスウィンドウ表示中は変更しない
		if(cageManager != null && cageManager.catStatusWindow.catStatusWindow.openFlag)
		{
			return;
		}

		// A locked icon shows the master description in the current language, or a purchase prompt
		// when stage_no is -2.
		if(lockSprite.gameObject.activeSelf)
		{
			// 空き猫のとき、種別IDを渡す
			string str = string.Empty;
			Mst_Cat mstCat = SaveData.instance.SearchCat(catManager.catNo);
			if(mstCat == null){
				return;
			}
			if(MainManager.instance.GetLanguageIsJapanese(false)){
				str = mstCat.description;
			}else{
				str = mstCat.description_en;
			}
			
			if(mstCat.stage_no == -2)
			{
				if(cageManager.catSelectWindow.catBuyButton != null){
					// Enum names are built from catNo, so catNo 5 selects the members cat5 and
					// Cat5. Enum.Parse throws if no member has that name.
					cageManager.catSelectWindow.catBuyButton.BillingProductId = (Cross.Android.BillingProductId)System.Enum.Parse(typeof(Cross.Android.BillingProductId), "cat" + catManager.catNo);
					cageManager.catSelectWindow.diamondButton.itemType = (BuyDiamondButton.ItemType)System.Enum.Parse(typeof(BuyDiamondButton.ItemType), "Cat" + catManager.catNo);
				}
				cageManager.catSelectWindow.valueLabel.text = MainManager.instance.GetLanguageIsJapanese(true) ? "￥99": "＄0.99";
				cageManager.DispCatOpenDescription(MainManager.instance.GetLanguageIsJapanese(true) ? "わんこと交換しますか？": "Buy new dog?", true);
			}else{
				cageManager.DispCatOpenDescription(str, false);
			}

		}
        else if(useFlag == -2)
        {
            // Scale is sent as a whole percentage: 1.25 becomes 125, and the cast truncates any
            // fraction.
            cageManager.CatOpenCommunication(catManager.catNo, catManager.identityNo, (int)(catManager.scale*100));
        }
		else if(cageManager.catSelectWindow.couplingFlag)
		{
			// 愛情度0の猫はクリックできない
			if(catManager.scale < 1.0f || !loveSprite.gameObject.activeSelf)
			{
				return;
			}

			// The heart toggle must stay in step with Add/RemoveCouplingCatArray, because the
			// heart's active state is the only selection flag this icon keeps.
			if(heartSprite.gameObject.activeSelf)
			{
				// 相性登録用配列から削除
				cageManager.catSelectWindow.RemoveCouplingCatArray( this );
				heartSprite.gameObject.SetActive( false );
			}
			else
			{
				// The pairing list has two slots. When both are filled, a third pick is refused
				// with a message and the heart stays hidden.
				if(cageManager.catSelectWindow.couplingCatList[0] != null &&
				   cageManager.catSelectWindow.couplingCatList[1] != null){
				   	cageManager.DispCatOpenDescription(MainManager.instance.GetLanguageIsJapanese(false) ? "二匹までだよ！": "Up to two cats!", false);
					return;
				}
			
				heartSprite.gameObject.SetActive( true );
				// 相性登録用配列に追加
				cageManager.catSelectWindow.AddCouplingCatArray( this );
			}
		}
		else
		{
			if(useFlag == -3 || useFlag == -4)
			{
				// ミックス中は切り替え不可
				cageManager.DispCatOpenDescription(MainManager.instance.GetLanguageIsJapanese(false) ? "ミックス中だよ！": "Coupling!", false);
			}
			else
			{
				// 猫アトラスの入れ替え
				if(cageManager.ChangeCatAtlas( catManager.catNo,
				                         catManager.identityNo,
				                         catManager.scale ))
				{
					// Set only when ChangeCatAtlas reports that the cat was switched.
					MainManager.instance.updateUserOuchiInfo = true;
				}
			}
		}
	}

	/* ねこスキル */
	private void SelectCatSkill()
	{
		// A tap in the skill list: a locked icon opens the unlock window for this icon. Otherwise
		// item becomes the cat in use, and its item_id and state03 are stored as the chosen cat's
		// number and identity.
		if(catSkillSelectWindow == null)
		{
			return;
		}

		if(skillLockSprite.gameObject.activeSelf)
		{
			if(catSkillUnlockWindow != null)
			{
				catSkillUnlockWindow.OpenUnlockWindow( this );
			}
		}
		else
		{
			// 使用する猫をセット
			catSkillSelectWindow.catSkillButton.SetCat( item, true );

			// Clearing openFlag closes the selection window after a cat is picked.
			catSkillSelectWindow.catSelectWindow.openFlag = false;

			catSkillSelectWindow.SaveSkillCatNo = item.item_id;
			catSkillSelectWindow.SaveSkillCatIdentity = item.state03;

			CatSkillSelectWindow.UseCat = item;
		}
	}

	/// <summary>
	/// Called every frame from Update. It returns at once when no skill select window is assigned,
	/// which leaves plain cage icons untouched.
	/// </summary>
	private void UpdateSkill()
	{
		if(catSkillSelectWindow == null)
		{
			return;
		}

		// 購入状態を更新
		if( item != null && skillLockSprite != null )
		{
			// An item with state07 of zero or less counts as not owned, so its lock is shown.
			skillLockSprite.gameObject.SetActive( item.state07 <= 0 );
		}

		// ねこスキルアイコン下飾りを更新
		if(skillLockObject != null)
		{
			skillLockObject.SetActive( skillLockSprite.gameObject.activeSelf );
		}

		// タッチ誘導を更新
		if(baloon != null)
		{
			if( catSkillUnlockWindow != null )
			{
				baloon.SetActive( !catSkillUnlockWindow.SaveSkillCatTap );
			}
		}

		if(SaveData.instance.skillList != null &&
		   mstCat != null)
		{
			// Normal
			if(SaveData.instance.skillList.Count > mstCat.skill_id-1 &&
			   mstCat.skill_id-1 >= 0)
			{
				if(MainManager.instance.GetLanguageIsJapanese(false))
				{
					skillNormalLabel.text = SaveData.instance.skillList[mstCat.skill_id-1].description;
				}
				else
				{
					skillNormalLabel.text = SaveData.instance.skillList[mstCat.skill_id-1].description_en;
				}
			}
			else
			{
				skillNormalLabel.text = string.Empty;
			}

			// Score
			if(SaveData.instance.skillList.Count > mstCat.skill_score_id-1 &&
			   mstCat.skill_score_id-1 >= 0)
			{
				if(MainManager.instance.GetLanguageIsJapanese(false))
				{
					skillScoreLabel.text = SaveData.instance.skillList[mstCat.skill_score_id-1].description;
				}
				else
				{
					skillScoreLabel.text = SaveData.instance.skillList[mstCat.skill_score_id-1].description_en;
				}
			}
			else
			{
				skillScoreLabel.text = string.Empty;
			}

			// 残り使用可能時間を取得
			float cooltime = SaveData.instance.GetSkillCoolTime( item.item_id, item.state03 );
			// The cooldown in seconds is shown as three two-digit fields. For example, 3725 gives
			// hours 3725/3600 = 1, minutes 62 % 60 = 2 and seconds 5, which prints as 01:02:05.
			if( cooltime > 0 )
			{
				string cooltimetext = string.Format( "{0}:{1}:{2}", 
				                                    ((int)(cooltime/60/60) % 60).ToString("00"), 
				                                    ((int)(cooltime/60) % 60).ToString("00"), 
				                                    ((int)(cooltime) % 60).ToString("00") );
				skillRestTimeLabel.text = cooltimetext;
				skillRestTimeObject.SetActive( true );
			}
			else
			{
				skillRestTimeLabel.text = string.Empty;
				skillRestTimeObject.SetActive( false );
			}
		}
		else
		{
			// Without a skill list or a master row, all skill texts are cleared and the cooldown
			// display is hidden.
			skillNormalLabel.text = string.Empty;
			skillScoreLabel.text = string.Empty;
			skillRestTimeLabel.text = string.Empty;
			skillRestTimeObject.SetActive( false );
		}
	}
}
