/// <summary>
/// Ad placements that MainManager.PlaySpecialAd takes as its setting argument.
/// </summary>
public enum AdSetting {
	ScreenSwitchingInterstitical,
}
