using System.Globalization;

/// <summary>
/// Values every scene reads: this device, its country and the scene manager in charge.
/// </summary>
public static class Global {
	public static string country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
	public static SceneManager scene;

	public static string deviceId {
		get { return Cross.Android.UserData.DeviceId; }
	}
}
