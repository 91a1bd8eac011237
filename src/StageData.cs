/// <summary>
/// Static stage values; stageTotal starts at 200, and WorldManager reads stageTotal and
/// worldNumber.
/// </summary>
public static class StageData {
	public static bool EndlessEventFlag;
	public static int stageTotal = 200;
	public static int worldNumber;					// 表示中のワールド(0から)
}
