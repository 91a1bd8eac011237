/// <summary>
/// The shop's switches that other screens read.
/// </summary>
public static class DiamondShop {
	public static bool BannerDisp = true;			// バナー広告を出す(広告削除で消える)
	public static bool FacebookFlag = true;
	public static bool UnityAdsActive = true;		// 動画でライフ(ライフを得ると消える)
	public static int UnityAdsHeartMaxNum = 3;		// ライフ1つに必要な動画の数
	public static int UnityAdsDailyDispNum = 5;
	public static bool ResultSocialLineFlag;
}
