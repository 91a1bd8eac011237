/*
 * When banner ads are off, moves this object to newPosition, records the offset it moved in
 * differencePos and zeroes the optional object's local position. In every case it then registers
 * for banner checks and passes the banner setting to MainManager for iOS.
 */
using UnityEngine;

public class BannerAdBalance : MonoBehaviour {

	public Vector3 newPosition ;
	public GameObject iPhoneBalanceObject ;
	public bool success ;

	// 差分座標
	[HideInInspector]
	public Vector3 differencePos ;

	void Awake() {

		if( DiamondShop.BannerDisp == false ) {
			if( iPhoneBalanceObject != null ) {
				iPhoneBalanceObject.transform.localPosition = Vector3.zero;
			}
			differencePos = newPosition - gameObject.transform.localPosition ;
			gameObject.transform.localPosition = newPosition ;
			success = true ;
		}

		// バナー広告位置調整クラスに登録
		MainManager.instance.SetBannerAdCheck() ;

		// iosの場合は、ここでバナー広告表示・非表示を指令する
		MainManager.instance.SetIOSBanner(DiamondShop.BannerDisp) ;
	}
}
