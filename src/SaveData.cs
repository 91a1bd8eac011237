/*
 * Lives on the object kept across scenes. Awake reads the JSON save if one exists, opens the item
 * table, loads the dog and skill masters from Resources and caches the player's dogs. Counters
 * change in memory and reach the disk only through Save, which also runs when the app is paused or
 * quit. GetSkillCoolTime joins an item row with its dog master and the skill master to work out
 * the seconds left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// The player's save: counters and flags in a JSON file under the storage root, items in the
/// ORMAccess tables, and the dog and skill masters from Resources.
/// </summary>
public class SaveData : MonoBehaviour {

	public static SaveData instance;

	[Serializable]
	public class Data {
		public int diamondPoint;
		public int coinNum;
		public int continuePoint;
		public int chancePoint;
		public int eventContinueTicket;
		public int hammerPoint;
		public int rainbowPoint;
		public int addChance;
		public int bombPoint;
		public int crossPoint;
		public int movePlus;
		public int shuffleNum;
		public List<int> stageStars = new List<int>();
		public int level = 1;
		public string userName = string.Empty;
		public string resisteredId = string.Empty;
		public int user_id;
		public bool muteFlag;
		public bool muteSEFlag;
		public bool notificationFlag;
		public bool babyNotificationFlag;
		public bool pushNotificationFlag;
		public int blockSprite;
		public int unityAdsHeartNum;
		public int unityAdsDaily;
	}

	[Serializable]
	public class StageStarsData {
		public List<int> difficult = new List<int>();
	}

	/// <summary>
	/// Wraps both parts so that one file holds them; Awake reads this shape and Save writes it.
	/// </summary>
	private class SaveFile {
		public Data data;
		public StageStarsData stageStarsData;
	}

	public Data data = new Data();
	public StageStarsData stageStarsData = new StageStarsData();
	public ORMAccess oRMAccess;
	public List<Mst_Cat> mst_catList;
	public List<Mst_Skill> skillList;
	public List<Tbl_User_Item> userCatList;

	// 1レベルに必要な星の数
	private const int StarsPerLevel = 3;

	private static string SavePath {
		get { return Path.Combine(Application.persistentDataPath, "savedata.json"); }
	}

	void Awake() {
		instance = this;
		// Without a file, the defaults declared above stay, such as level 1 and empty names.
		if (File.Exists(SavePath)) {
			SaveFile file = JsonConvert.DeserializeObject<SaveFile>(File.ReadAllText(SavePath));
			data = file.data;
			stageStarsData = file.stageStarsData;
		}
		// The item table must exist before LoadUserCat reads from it.
		oRMAccess = new ORMAccess();
		mst_catList = LoadMaster<Mst_Cat>("mst_cat");
		skillList = LoadMaster<Mst_Skill>("mst_skill");
		LoadUserCat();
	}

	private static List<T> LoadMaster<T>(string name) {
		TextAsset t = Resources.Load(name, typeof(TextAsset)) as TextAsset;
		// A missing master asset gives an empty list, so SearchCat then returns null rather than
		// failing.
		return t == null ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(t.text);
	}

	public void Save() {
		// The whole file is rewritten on every save.
		Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
		File.WriteAllText(SavePath, JsonConvert.SerializeObject(new SaveFile { data = data, stageStarsData = stageStarsData }));
	}

	// バックグラウンドへ行くときと終了時に保存
	void OnApplicationPause(bool pause) {
		if (pause) {
			Save();
		}
	}

	void OnApplicationQuit() {
		Save();
	}

	// ステージの星を記録して保存
	public void StageSave(int mode, int stageNo, int stars) {
		List<int> list = WorldManager.Stars((WorldManager.Mode)mode);
		// The list is padded with zeros up to the stage. Saving stage 5 on a list of 2 adds three
		// entries and then sets index 4.
		while (list.Count < stageNo) {
			list.Add(0);
		}
		list[stageNo - 1] = stars;
		Save();
	}

	// 通常ステージの星の合計からレベルを決める
	public void SetLevelFromStar(bool save) {
		// Integer division: 10 stars give 10 / 3 + 1 = 4, and 0 stars give level 1.
		data.level = WorldManager.getStageStarsNum(WorldManager.Mode.Normal) / StarsPerLevel + 1;
		if (save) {
			Save();
		}
	}

	public void LoadUserCat() {
		// Holds only dog rows, ordered by id; call this again after rows change so the list
		// matches the table.
		userCatList = oRMAccess.GetDataItems(ORMAccess.CategoryType.Cat);
	}

	public Mst_Cat SearchCat(int catNo) {
		return mst_catList.Find(c => c.id == catNo);
	}

	/// <summary>
	/// Seconds left of the cool time of that dog's skill; 0 when it is ready.
	/// </summary>
	public float GetSkillCoolTime(int itemId, int identity) {
		Tbl_User_Item item = oRMAccess.GetDataItem(ORMAccess.CategoryType.Cat, itemId, identity);
		Mst_Cat cat = SearchCat(itemId);
		// A missing row or master, a skill never used, or a skill id outside 1..Count all count as
		// ready.
		if (item == null || cat == null || item.skill_used_at == DateTime.MinValue || cat.skill_id < 1 || cat.skill_id > skillList.Count) {
			return 0;
		}
		// skill_id 1 maps to the first skill entry. With cool_time 60 and the skill used 45
		// seconds ago, 15 is left; after 60 seconds the result is 0.
		double left = skillList[cat.skill_id - 1].cool_time - (DateTime.Now - item.skill_used_at).TotalSeconds;
		return left > 0 ? (float)left : 0;
	}
}
