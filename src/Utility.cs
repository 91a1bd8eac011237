/// <summary>
/// Static helper exposing MainManager.Japanese() as a property, evaluated again on every read.
/// </summary>
public static class Utility {
	public static bool Japanese {
		get { return MainManager.Japanese(); }
	}
}
