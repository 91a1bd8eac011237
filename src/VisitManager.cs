using System.Collections.Generic;

/// <summary>
/// Visiting another player's cage: their items stand in for the player's own.
/// </summary>
public static class VisitManager {
	public class ItemInfo {
		public ORMAccess.CategoryType category;
		public int id;
	}

	public static bool VisitMode;
	public static List<ItemInfo> itemInfoList = new List<ItemInfo>();

	public static ItemInfo GetItemInfo(ORMAccess.CategoryType category) {
		return itemInfoList.Find(i => i.category == category);
	}
}
