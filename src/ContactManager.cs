/*
 * Drives a contact window that builds a pre-filled mail. OnEnable fills the category list, the
 * example text, the description and the error label for the current language, and LateUpdate then
 * shows the first category. Update turns off the send button's collider while a dropdown is open,
 * and shows the contact button only when ContactFlag is set and an address exists. OpenMailer
 * normalizes the typed Gmail name and shows an error for empty input or input that starts with @.
 * It then opens a mailto link whose body holds the category prompt, a caution line, and the user,
 * device and language details.
 */
using UnityEngine;

using System.Collections.Generic ;

/// <summary>
/// 
/// お問い合わせウィンドウに関わるクラス
/// アウトゲームに装着されたContactWindowに装着されるクラス
/// 
/// Gmailを入力して、お問い合わせ内容とGmailを送ればGmailに直接お問い合わせ出来る
/// お問い合わせ内容はそれぞれ。ユーザーのID・機種情報を添付送信
/// 
/// ただし、ユーザがGmail内の内容を変更して送信すればこのアプリでもキャンセル出来ない。
/// 
/// No1.：未反映商品(購入済み・個数は入力してね！)
/// No2.：バグ報告(どのタイミングでバグが起きたか独自アンケートを作る)
/// No3.：その他
/// 
/// </summary> 
public class ContactManager : MonoBehaviour {

	// 問い合わせボタンを表示するか
	public static bool ContactFlag ;

	// ドロップダウンリスト
	[SerializeField]
	private UIPopupList popupList ;
	// GmailのUIInput
	[SerializeField]
	private UIInput gmailInput ;
	
	// 下の2つのUILabelはGmailを送るときに、"@gmail.com"を付けるために使う
	// GmailのLabel
	[SerializeField]
	private UILabel gmailLabel ;
	// ドロップダウンラベル
	[SerializeField]
	private UILabel popupLabel ;
	// 説明文ラベル
	[SerializeField]
	private UILabel desLabel ;
	// エラーメッセージラベル
	[SerializeField]
	private UILabel errorLabel ;
	// 説明ラベルとエラーラベルを切り替えるためのコール
	[SerializeField]
	private TweenScale errorTween ;
	// 「送る」ボタンのコライダー(ドロップダウン発生中はコライダーを切る)
	[SerializeField]
	private Collider yesCollider ;
	// 問い合わせボタン
	[SerializeField]
	private GameObject contactButton  ;

	// 日本語リストの文字列
	private readonly List<string> PopupListJP = new List<string>()
	{
		"未反映商品", "バグ報告", "その他"
	} ;

	// 英語リストの文字列
	private readonly List<string> PopupListEN = new List<string>()
	{
		"Purchase", "Bug report", "Other"
	} ;

	// 日本語の説明文
	private readonly List<string> DescriptionJP = new List<string>()
	{
		"未反映の商品名・個数を入力してください。\n・",
		"どのようなバグですか？\n・\n\nどのタイミングで発生しましたか？\n・\n\nその他ご自由に入力してください。\n・",
		"ご自由に入力してください。\n・"
	} ;

	// 英語の説明文
	private readonly List<string> DescriptionEN = new List<string>()
	{
		"Please enter item name.\n・",
		"Please enter bug info.\n・\n\nWhat kind occurred in the situation?\n・\n\nPlease enter free text.\n・",
		"Please enter free text.\n・"
	} ;

	// 自分がお問い合わせを受け取るためのメールアドレス
	public static string MAIL_ADRESS = "support@contact.example" ;
	// 改行
	private const string NEW_LINE_STRING = "\n" ;
	// Gmail開いたときに初期文章につける注意文
	private const string CAUTION_STATEMENT_JP = "---------以下の内容はそのままで---------\n" ;
	private const string CAUTION_STATEMENT_EN = "---------Please do not change---------\n" ;
	// Gmailを入力する仕様の変更のため追加(お問い合わせではなくアプリプロモユーザー用に)
	// 注:CheckContactButton.csに引っかかるため文字を変えたらそっちも見てきてね！
	private const string ExampleGmailJP = "例：etc@gmail.com" ;
	/// <summary>
	/// OpenMailer treats either example string as an empty entry, so both strings must match the
	/// label's placeholder text exactly.
	/// </summary>
	private const string ExampleGmailEN = "e.g.：etc@gmail.com" ;

	public void SetText() {

		// 日本語の設定かによって、表示するリストを変更
		if(popupList != null) {
			popupList.items.Clear() ;

			// OpenMailer picks its list with the same Japanese(true) call, so the label text it
			// searches for comes from this same list.
			List<string> list = !MainManager.Japanese(true) ? PopupListEN : PopupListJP;
			
			for(int i=0, cnt = list.Count; i<cnt; i++) {
				
				if(list[i] == null)
					continue ;
				
				popupList.items.Add( list[i] ) ;
			}

			// 初期値はLateUpdateでいれてるが、1回目のオープン時があまり表示されなかったのでこっちに
			// ここで1回でも言れる場合はこっちがいい
			lateUpdate = true ;
		}

		// 日英で表記も変更
		if(gmailLabel != null) {
			// Only placeholder text is switched to the other language, and an address the user has
			// typed is left alone.
			if(gmailLabel.text == ExampleGmailJP || gmailLabel.text == ExampleGmailEN)
				gmailLabel.text = !MainManager.Japanese(true) ? ExampleGmailEN : ExampleGmailJP ;
		}

		// Desラベルの文章を変更
		if(desLabel != null) {
			// Non-Japanese settings get an empty description.
			desLabel.text = !MainManager.Japanese(false) ? string.Empty : "※未反映商品のお客様は\n購入した商品の再タップをお試しください。";
			desLabel.gameObject.SetActive(true) ;
		}

		// エラーラベルも設定する
		if(errorLabel != null) {
			errorLabel.text = !MainManager.Japanese(false) ? "Please enter the Gmail." : "Gmailを入力してね！" ;
			// The error label starts hidden, and GmailError shows it and hides the description.
			errorLabel.gameObject.SetActive(false) ;
		}

	}

	// ウィンドウが開く度に日本語設定に反映させる
	private void OnEnable() {
		SetText() ;
	}

	private void Update() {

		// ポップアップリストの開閉情報によってyesコライダーオンオフ
		if(yesCollider != null && popupList != null) {
			// UIPopupList.isOpen is read through the class, so any open popup list disables the
			// send button, not only this one.
			yesCollider.enabled = !UIPopupList.isOpen ;
		}

		// 問い合わせボタンの表示
		if(contactButton != null) {
			contactButton.SetActive( ContactFlag && !string.IsNullOrEmpty( MAIL_ADRESS )) ;
		}

	}

	/// <summary>
	/// SetText sets this flag after refilling the list, and the next LateUpdate clears it after
	/// copying the first category into the dropdown label.
	/// </summary>
	private bool lateUpdate ;
	private void LateUpdate() {
		
		// popupリストセットされたら初期値反映
		if(lateUpdate == false)
			return ;
		
		// 初期値のセット
		lateUpdate = false ;
		
		if(popupLabel != null && popupList != null)
			if(popupList.items != null && popupList.items.Count > 0)
				popupLabel.text = popupList.items[0] ;
		
	}

	// Gmailがおかしい場合は説明文を消し、エラーをとして文章を出す
	private void GmailError() {
		if(desLabel != null)
			desLabel.gameObject.SetActive(false) ;
		if(errorLabel != null) {
			errorLabel.gameObject.SetActive(true) ;
			if(errorTween != null) {
				errorTween.ResetToBeginning() ;
				errorTween.PlayForward() ;
			}
		}
	}

	/// <summary>
	/// ユーザによって記入されたデータを元にGmailを開くメソッド
	/// </summary>
	public void OpenMailer() {

		// -----Gmailの入力内容をチェック　崩れているなら直す-----

		// 入力欄がからならエラー
		if(gmailLabel == null || gmailLabel.text == ExampleGmailJP || gmailLabel.text == ExampleGmailEN || string.IsNullOrEmpty(gmailLabel.text)) {
			GmailError() ;
			return ;
		}

		int idx ;
		idx = gmailLabel.text.IndexOf("@") ;
		// 先頭に@が打たれていたらエラー
		// @が入ってた場合は、@以降を消して、gmail.comをつける
		if(idx > 0) {
			gmailLabel.text = gmailLabel.text.Substring(0, idx) ;
			gmailLabel.text += "@gmail.com" ;
		} else {
			// 正常な場合はidxが負の数になる。@が先頭は0が返ってくる
			if(idx == 0) {
				GmailError() ;
				return ;
			}
			// 存在しない場合はあたまにgmailをつける
			gmailLabel.text += "@gmail.com" ;
		}
		
		// まだエラーが同じでも正常な表示に直す
		// ここに到達した時点でまちがってる内容が直されてるのでggoogoo!
		if(gmailInput != null) {
			// Writing the result back to the input shows the corrected address to the user.
			gmailInput.value = gmailLabel.text ;
		}


		// -----Gmail送るときの件名を作る-----

		// 件名
		string subject = "Dog Life" ;
		// ドロップポップアップリストに表示される文字列
		if(popupLabel != null) {
			subject += " 【" + popupLabel.text + "】" ;
		}

		// 機種情報
		string deviceInfo = SystemInfo.deviceModel ;

		// 注意文
		string cautionStatement =  !MainManager.Japanese(false) ? CAUTION_STATEMENT_EN : CAUTION_STATEMENT_JP ;

		// -----メール本文を作る-----
		// 説明文を出す
		string body = string.Empty ;
		List<string> tmpPopupList = !MainManager.Japanese(true) ? PopupListEN : PopupListJP;
		for(int i=0, cnt = tmpPopupList.Count; i<cnt; i++) {
			
			if(tmpPopupList[i] == null)
				continue ;
			
			// The description comes from the index of the dropdown label in the category list, so
			// the category and description lists must stay in the same order; if no entry matches,
			// body stays empty.
			if(tmpPopupList[i] == popupLabel.text) {
				body = !MainManager.Japanese(false) ? DescriptionEN[i] : DescriptionJP[i] ;
				break ;
			}
		}
		string tmpBody = body ;
		// The caution line separates the user's free text above it from the attached details below
		// it.
		tmpBody += "\n\n" + cautionStatement + "\n" ;
		if(gmailLabel != null) {
			tmpBody += "Gmail    : " + gmailLabel.text + "\n" ;
		}
		tmpBody += "ID       : " + SaveData.instance.data.resisteredId + "\n" ;
		tmpBody += "Ver      : 1.5.6\n" ;
		tmpBody += "OS       : " + SystemInfo.operatingSystem + "\n" ;
		tmpBody += "Device   : " + deviceInfo + "\n" ;
		tmpBody += "Language : " + Application.systemLanguage + "\n" ;

		// Subject and body are percent-encoded so that spaces, newlines and Japanese characters
		// survive inside the mailto URL.
		tmpBody = System.Uri.EscapeDataString(tmpBody) ;

		subject = System.Uri.EscapeDataString(subject) ;

		// -----Gmailを開いてお問い合わせ送る処理-----

		Application.OpenURL( "mailto:" + MAIL_ADRESS + "?subject=" + subject + "&body=" + tmpBody ) ;

	}

}
