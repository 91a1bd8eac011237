/*
 * Stores the player's owned items in a single SQLite table in user.db, inside the persistent data
 * folder. Each call opens its own connection and closes it afterwards, so calls share no
 * connection. A row belongs to a category and an item number, and state03 tells apart rows with
 * the same number. PutInCage takes the cage flag off the category's current cage row before
 * setting it on the new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;

/// <summary>
/// The player's items (dogs and furniture) in SQLite under the device's storage root.
/// </summary>
public class ORMAccess {

	// BuyDiamondWindow.GetItem maps its categories onto these by order.
	public enum CategoryType {
		/// <summary>
		/// Values start at 1 and are stored as ints in the category column.
		/// </summary>
		Cat = 1,
		Bed,
		Bowl,
		Pool,
		Ground,
		Toy,
		Food,
		BackGround,
		Fence,
		Hurdle,
	}

	public enum UseFlagType {
		None = 0,
		Cage1 = 1,
	}

	private readonly string path;

	public ORMAccess() {
		// The folder and the table are created when absent, so the first run starts with an empty
		// table.
		path = Path.Combine(Application.persistentDataPath, "user.db");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (SQLiteConnection db = new SQLiteConnection(path)) {
			db.CreateTable<Tbl_User_Item>();
		}
	}

	public Tbl_User_Item GetDataItemOne(CategoryType category, UseFlagType useFlag) {
		using (SQLiteConnection db = new SQLiteConnection(path)) {
			return db.FindWithQuery<Tbl_User_Item>("select * from Tbl_User_Item where category = ? and use_flag = ?", (int)category, (int)useFlag);
		}
	}

	public Tbl_User_Item GetDataItem(CategoryType category, int itemId, int identity) {
		using (SQLiteConnection db = new SQLiteConnection(path)) {
			// Number plus state03 picks out one particular dog among several of the same kind.
			return db.FindWithQuery<Tbl_User_Item>("select * from Tbl_User_Item where category = ? and item_id = ? and state03 = ?", (int)category, itemId, identity);
		}
	}

	public List<Tbl_User_Item> GetDataItems(CategoryType category) {
		using (SQLiteConnection db = new SQLiteConnection(path)) {
			// Ids auto-increment, so ordering by id is insertion order, and callers that take the
			// first match get the oldest row.
			return db.Query<Tbl_User_Item>("select * from Tbl_User_Item where category = ? order by id", (int)category);
		}
	}

	public void Insert(Tbl_User_Item item) {
		using (SQLiteConnection db = new SQLiteConnection(path)) {
			db.Insert(item);
		}
	}

	public void Update(Tbl_User_Item item) {
		using (SQLiteConnection db = new SQLiteConnection(path)) {
			db.Update(item);
		}
	}

	// その行をカテゴリのケージのものにする(前の行は外す)
	public void PutInCage(Tbl_User_Item item) {
		Tbl_User_Item current = GetDataItemOne((CategoryType)item.category, UseFlagType.Cage1);
		// The old cage row is cleared only when it is a different row, so caging the row that is
		// already caged just rewrites it.
		if (current != null && current.id != item.id) {
			current.use_flag = (int)UseFlagType.None;
			Update(current);
		}
		item.use_flag = (int)UseFlagType.Cage1;
		// Update writes every column, so any position or other change the caller made to the row
		// is saved as well.
		Update(item);
	}
}

/// <summary>
/// One item the player owns. state03 tells dogs of one kind apart, state07 is above 0 once the
/// dog's skill is bought.
/// </summary>
public class Tbl_User_Item {
	/// <summary>
	/// Assigned on insert; Update finds the row by this key.
	/// </summary>
	[PrimaryKey, AutoIncrement]
	public int id { get; set; }
	public int category { get; set; }
	public int item_id { get; set; }
	public int use_flag { get; set; }
	public int state03 { get; set; }
	public int state07 { get; set; }
	public int scale { get; set; }			// 大きさ(%)
	public float pos_x { get; set; }
	public float pos_y { get; set; }
	/// <summary>
	/// While it is DateTime.MinValue, GetSkillCoolTime treats the skill as ready.
	/// </summary>
	public DateTime skill_used_at { get; set; }
}

public class Mst_Cat {
	public int id;
	public string description;
	public string description_en;
	public int stage_no;					// -2: 課金わんこ
	public int skill_id;
	public int skill_score_id;
}

public class Mst_Skill {
	public int id;
	public string description;
	public string description_en;
	public int cool_time;					// 秒
}
