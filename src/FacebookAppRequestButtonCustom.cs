/*
 * On click, calls OpenFacebookInviteWindowHeart on MainManager's facebookInviteManager; the
 * component holds no state.
 */
using UnityEngine ;

using Facebook ;
using Facebook.MiniJSON ;

using Cross ;

/// <summary>
/// 
/// FacebookAppRequestButton(FacebookInviteWindow)に装着する
/// クリックで招待ウィンドウを開くだけのクラス
/// -> 判定する経由が難しかったので、ボタンに引っ付く事になった
/// 
/// </summary>
public class FacebookAppRequestButtonCustom : MonoBehaviour {

	private void OnClick() {
		MainManager.instance.facebookInviteManager.OpenFacebookInviteWindowHeart() ;
	}

}
