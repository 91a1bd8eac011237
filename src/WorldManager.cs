/*
 * Reads stage progress from save data for the mode held in StageMapManager.CurrentMode, which
 * worldMode casts in both directions. Progress is the length of that mode's star list, so the next
 * stage is one past it. getStageStarsNum adds up the star values of the mode it is given.
 */
using System.Collections.Generic;

/// <summary>
/// Stage numbers and stars of the normal or difficult stages.
/// </summary>
public static class WorldManager {
	public enum Mode {
		Normal,
		Difficult,
	}

	// ステージマップのモードと同じもの(並びも同じ)
	public static Mode worldMode {
		get { return (Mode)StageMapManager.CurrentMode; }
		set { StageMapManager.CurrentMode = (StageMapManager.Mode)value; }
	}

	public static List<int> Stars(Mode mode) {
		return mode == Mode.Normal ? SaveData.instance.data.stageStars : SaveData.instance.stageStarsData.difficult;
	}

	// 次に遊ぶステージ
	public static int GetStageNumber() {
		// With five star entries in the current mode, the next stage is 6.
		return GetStageStarsCount() + 1;
	}

	public static int GetWorldNumber() {
		return StageData.worldNumber;
	}

	public static int GetStageTotal() {
		return StageData.stageTotal;
	}

	public static int GetStageStarsCount() {
		return Stars(worldMode).Count;
	}

	public static int getStageStarsNum(Mode mode) {
		int sum = 0;
		foreach (int stars in Stars(mode)) {
			sum += stars;
		}
		return sum;
	}
}
