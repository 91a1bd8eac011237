/*
 * Set makes the banner object's active state match DiamondShop.BannerDisp. It does nothing when no
 * banner is assigned or the state already matches.
 */
using UnityEngine;


// DiamondShop中に呼ばれるバナー広告の表示・非表示設定
// これがオブジェクトの非表示に設定されてるとバナー広告の表示確認が出来ない
public class BannerAdCheck : MonoBehaviour {

	[SerializeField]
	private GameObject adBanner ;

	public void Set() {

		if( adBanner == null ) {
			return ;
		}

		if( adBanner.activeSelf == DiamondShop.BannerDisp ) {
			return ;
		}

		adBanner.SetActive( DiamondShop.BannerDisp ) ;

	}

}
