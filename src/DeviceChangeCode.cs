/*
 * Moves a save to a new device. DeviceLoadChangeCode first saves the user status through
 * MainManager, then asks the service for a takeover code and shows it with the registered id and
 * the expiry in codeWindow. DeviceExecuteDeviceChange sends both entered codes with this device's
 * id. On success MainManager is forced to reload the data; otherwise an error message appears. The
 * load and execute flags block a second request until the current one ends.
 */
using UnityEngine;

using Cross ;
using ObveZa.MonoBehaviour.WWW.Json ;

public class DeviceChangeCode : MonoBehaviour {

	public UIInput uiInputChangeCode ;
	public UIInput uiInputInvitationCode ;

	public MessageWindow changeWindow ;
	public MessageWindow codeWindow ;
	public MessageWindow errorWindow ;

	public UILabel changeCodeLabel ;
	public UILabel invitationCodeLabel ;
	public UILabel expirationDateLabel ;
	public UILabel errorLabel ;

	public System.Collections.Generic.List<UILabel> changeDesLabelList ;
	public System.Collections.Generic.List<UILabel> invitaionDesLabelList ;

	public UILabel exampleChangeLabel ;
	public UILabel exampleInvitationLabel ;

	public UILabel expirationDateDesLabel ;

	private bool load ;
	private bool execute ;

	/// <summary>
	/// Sets every description label to Japanese or English, and uses each label field without a
	/// null check.
	/// </summary>
	private void Init() {

		expirationDateDesLabel.text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "Expiration date" : "有効期限" ;

		// ラベルの文章を読み込む言語に合わせて変更
		for(int i = 0, count = changeDesLabelList.Count; i < count; i++ ) {
			changeDesLabelList[ i ].text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "Takeover code" : "引き継ぎコード" ;
		}
		for(int i = 0, count = invitaionDesLabelList.Count; i < count; i++ ) {
			invitaionDesLabelList[ i ].text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "Invitation Code" : "招待コード" ;
		}

		// ラベルの文章を読み込む言語に合わせて変更
		exampleChangeLabel.text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "e.g.：123456789" : "例：123456789" ;
		exampleInvitationLabel.text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "e.g.：987654321" : "例：987654321" ;

	}

	private void OpenChangeWindow() {
		Init() ;
		changeWindow.Open() ;
	}

	private void OpenCodeWindow() {
		codeWindow.Open() ;
	}

	public void DeviceLoadChangeCode() {

		// load is cleared when the save fails and at the end of both code callbacks.
		if( load ) {
			return ;
		}
		load = true ;

		Init() ;

		MainManager.instance.SaveUserStatus( SaveUserStatusSuccess, SaveUserStatusFailure ) ;

	}

	private void SaveUserStatusSuccess( JsonOperation jo ) {

		MainManager.instance.SaveUserStatusFinish( jo ) ;

		// The takeover code is requested only after the status save succeeds, so a failed save
		// stops the chain.
		Service.DeviceLoadChangeCode( DeviceLoadChangeCodeSuccess, DeviceLoadChangeCodeFailure, null, Global.deviceId ) ;

	}

	private void SaveUserStatusFailure( JsonOperation jo ) {

		MainManager.instance.SaveUserStatusFailure( jo ) ;

		Debug.Log( "セーブ失敗" ) ;

		load = false ;

	}

	private void DeviceLoadChangeCodeSuccess( JsonOperation jo ) {

		ChangeCode changeCode = jo.GetJson<ChangeCode>() ;

		// A response that lacks either the code or the expiry is handled as a failure.
		if( changeCode != null && !string.IsNullOrEmpty( changeCode.newDeviceChangeCode ) && !string.IsNullOrEmpty( changeCode.expirationDatetime ) ) {
			Debug.Log( "引き継ぎコード取得成功 = " ) ;
			Debug.Log( "引き継ぎコード = " + changeCode.newDeviceChangeCode ) ;
			Debug.Log( "有効期限 = " + changeCode.expirationDatetime ) ;

			changeCodeLabel.text = changeCode.newDeviceChangeCode ;
			// The invitation code shown is the locally registered id, not a value from this
			// response.
			invitationCodeLabel.text = SaveData.instance.data.resisteredId ;
			expirationDateLabel.text = changeCode.expirationDatetime ;

			codeWindow.Open() ;
		}
		else {
			// The failure handler also clears load, so both branches end with load false.
			DeviceLoadChangeCodeFailure( jo ) ;
		}

		load = false ;

	}

	private void DeviceLoadChangeCodeFailure( JsonOperation jo ) {

		Debug.Log( "引き継ぎコード取得失敗" ) ;

		errorLabel.text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "Code acquisition failure." : "引き継ぎコード取得に失敗しました。" ;
		errorWindow.Open() ;

		load = false ;

	}

	public void DeviceExecuteDeviceChange() {

		// 引き継ぎ処理が重複して起こらないようフラグで管理
		if( execute ) {
			return ;
		}
		// Empty input returns before execute is set, so the user can correct the codes and try
		// again.
		if( uiInputInvitationCode == null || string.IsNullOrEmpty( uiInputInvitationCode.text ) ||
			uiInputChangeCode == null || string.IsNullOrEmpty( uiInputChangeCode.text ) ) {
			return ;
		}
		execute = true ;

		Service.DeviceExecuteDeviceChange( DeviceExecuteDeviceChangeSuccess, DeviceExecuteDeviceChangeFailure, null, Global.deviceId, uiInputInvitationCode.text, uiInputChangeCode.text ) ;

	}

	private void DeviceExecuteDeviceChangeSuccess( JsonOperation jo ) {

		IsComplete isComplete = jo.GetJson<IsComplete>() ;

		// An errorCode above zero counts as failure even when isComplete is true.
		if( isComplete != null && isComplete.isComplete && isComplete.errorCode <= 0 ) {
			Debug.Log( "き引継ぎ成功" ) ;
			MainManager.instance.LoadDataForcing() ;
		}
		else {
			Debug.Log( "引き継ぎ失敗" ) ;
			// A null response falls to the default case and gets the invalid-code message; only
			// errorCode 2 gets the expiry message.
			switch( isComplete != null ? isComplete.errorCode : 0 ) {

			// エラーコードが2の場合、期限切れ
			case 2:
				errorLabel.text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "The code expired." : "期限の過ぎたコードです。";
				break ;

				// エラーコードが1の場合は無効なコード(コードが間違っている)
			default:
				errorLabel.text = !MainManager.instance.GetLanguageIsJapanese( false ) ? "Invalid code." : "無効なコードです。";
				break ;
			}
			errorWindow.Open() ;
		}

		execute = false ;

	}

	/// <summary>
	/// A request failure only clears execute, and no error window is shown.
	/// </summary>
	private void DeviceExecuteDeviceChangeFailure( JsonOperation jo ) {
		Debug.Log( "引き継ぎ失敗" ) ;
		execute = false ;
	}

	/// <summary>
	/// Target type for GetJson on the code response; only the code and expiry fields are read here.
	/// </summary>
	public class ChangeCode {
		public string newDeviceChangeCode ;
		public string expirationDatetime ;
		public bool eof ;
	}

	public class IsComplete {
		public bool isComplete ;
		public int errorCode ;
		public bool eof ;
	}

}
