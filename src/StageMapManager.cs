/*
 * Builds the stage-select map for one world: it picks the background, numbers or copies the stage
 * icons, centres the view on the current stage and places the cat near it. It can also play an
 * unlock animation and put Facebook profile pictures on icons. Start runs these steps in a fixed
 * order, and InitTouchMovePos must come before InitCatIcon because the cat is placed around the
 * targetStageIcon it chooses. The static stageSelectManager must be assigned before Start runs.
 * The Facebook work is a callback chain: GetMe, then GetFriend, then GetFriendResult, then
 * GetPictureResult once per friend, with the friends field shared between the last two.
 */
using Cross;
using Cross.Android.Analytics;
using CrossField.Basic;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageMapManager : MonoBehaviour
{
	public class StageMap
	{
		public Mode mode;

		public string bgName;

		public int mapMax = 4;

		/// <summary>
		/// Number of distinct background images that Start cycles through as the world number
		/// grows.
		/// </summary>
		public int mapImageMax = 4;

		public int frameMax = 8;

		public int stageMax = 50;

		public int imageMax = 50;

		public StageMap(Mode mode, string bgName, int mapMax, int mapImageMax, int frameMax, int stageMax, int imageMax)
		{
			this.mode = mode;
			this.bgName = bgName;
			this.mapMax = mapMax;
			this.mapImageMax = mapImageMax;
			this.frameMax = frameMax;
			this.stageMax = stageMax;
			this.imageMax = imageMax;
		}
	}

	public enum Mode
	{
		Normal,
		Difficult
	}

	public static StageSelectManager stageSelectManager;

	public TouchMove touchMove;

	public UIPanel oldDraggablePanel;

	public GameObject oldDragUpper;

	public BackgroundLoader backgroundLoader;

	public StageIconManager stageIconManager;

	public ParticleSystem stageParticle;

	public ParticleSystem lastStageParticle;

	public CatManager catIcon;

	public int mapNo;

	public UISprite finger;

	[SerializeField]
	private bool difficult;

	private List<StageIcon> oldStageIconList = new List<StageIcon>();

	private int facebookIconLimit = 100;

	private Vector3 pos;

	private float catScale;

	private const float CopyOffsetY = 560f;

	private const float UpperOffsetY = 200f;

	private FacebookResult friends;

	public static bool autoNextStageOpen = false;

	/// <summary>
	/// Each entry is indexed by the integer value of Mode, so its position must match the enum
	/// order.
	/// </summary>
	public static readonly List<StageMap> StageMapList = new List<StageMap>
	{
		new StageMap(Mode.Normal, "bg_s_", 4, 99999, 8, 50, 50),
		new StageMap(Mode.Difficult, "bg_d_", 2, 2, 8, 50, 50)
	};

	public static Mode CurrentMode = Mode.Normal;

	/// <summary>
	/// Returns null when CurrentMode has no matching entry in StageMapList.
	/// </summary>
	public static StageMap CurrentStageMap
	{
		get
		{
			if (StageMapList == null || StageMapList.Count <= 0 || StageMapList.Count <= (int)CurrentMode)
			{
				return null;
			}
			return StageMapList[(int)CurrentMode];
		}
	}

	private void Start()
	{
		mapNo = WorldManager.GetWorldNumber() + 1;
		if (backgroundLoader != null)
		{
			// Wraps the map number onto the available backgrounds. For example, in Difficult mode
			// with mapImageMax 2, world index 3 gives mapNo 4 and bgNo (3 % 2) + 1 = 2.
			backgroundLoader.bgNo = (mapNo - 1) % CurrentStageMap.mapImageMax + 1;
			backgroundLoader.bgName = CurrentStageMap.bgName;
			backgroundLoader.Set();
		}
		InitStageIcon();
		InitTouchMovePos();
		InitNextStageMotion();
		InitCatIcon();
		SetFacebookIcon();
	}

	private void InitStageIcon()
	{
		if (touchMove != null)
		{
			// stageOffset is the number of stages before this world: world 2 with 50 stages per
			// world starts at 100, so icons show 101 onward.
			int stageOffset = CurrentStageMap.stageMax * WorldManager.GetWorldNumber();
			// Image set for this world's icons. In Normal mode, world index 2 gives stageOffset
			// 100, then 100 / 50 = 2, 2 % 8 = 2, so imageIndex is 3.
			int imageIndex = stageOffset / CurrentStageMap.imageMax % CurrentStageMap.frameMax + 1;
			for (int i = 0, count = stageIconManager.stageIconList.Count; i < count; i++)
			{
				stageIconManager.stageIconList[i].stageIndex = i + 1 + stageOffset;
				stageIconManager.stageIconList[i].imageIndex = imageIndex;
				stageIconManager.stageIconList[i].stageSelectManager = stageSelectManager;
				stageIconManager.stageIconList[i].Init();
				// Only the icon for the very last stage, when it is unlocked, gets the particle
				// effect and a breathing scale animation.
				if (lastStageParticle != null && stageIconManager.stageIconList[i].stageIndex == StageData.stageTotal && stageIconManager.stageIconList[i].unlockFlag)
				{
					lastStageParticle.gameObject.transform.localPosition = stageIconManager.stageIconList[i].transform.localPosition;
					lastStageParticle.gameObject.SetActive(true);
					BreathMove breathMove = stageIconManager.stageIconList[i].sprite.gameObject.AddComponent<BreathMove>();
					breathMove.sclMoveRadius = new Vector3(0.08f, 0.2f, 0f);
					breathMove.sclMoveSpeed = new Vector3(3f, 4f, 0f);
					breathMove.sclDef = stageIconManager.stageIconList[i].sprite.transform.localScale;
				}
			}
		}
		else
		{
			OldInitStageIcon();
		}
		// The pointing finger appears only when no stage has stars saved yet.
		if (finger != null && SaveData.instance.data.stageStars.Count == 0)
		{
			finger.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Handles layouts without TouchMove by stacking copies of the template icons in rows. Each
	/// pass shifts the copies up by CopyOffsetY, and the template list is then replaced by the
	/// copies.
	/// </summary>
	private void OldInitStageIcon()
	{
		int stageOffset = CurrentStageMap.stageMax * WorldManager.GetWorldNumber();
		int imageIndex = stageOffset / CurrentStageMap.imageMax % CurrentStageMap.frameMax + 1;
		StageIcon stageIcon = null;
		oldStageIconList.Clear();
		int stageTotal = WorldManager.GetStageTotal();
		int iconCount = (stageTotal <= CurrentStageMap.stageMax) ? stageTotal : CurrentStageMap.stageMax;
		int stageIndex = 0;
		// Runs ceil(iconCount / templates) passes: 50 icons over 10 templates gives (49 / 10) + 1
		// = 5 passes.
		for (int i = 0; i < (iconCount - 1) / stageIconManager.stageIconList.Count + 1; i++)
		{
			for (int j = 0, count = stageIconManager.stageIconList.Count; j < count; j++)
			{
				if (stageIconManager.stageIconList[j] != null)
				{
					stageIndex = j + 1 + stageOffset + i * stageIconManager.stageIconList.Count;
					// Stops making copies once the stage number passes the total, so the last row
					// can be partly filled.
					if (stageIndex <= stageTotal)
					{
						stageIcon = UnityEngine.Object.Instantiate(stageIconManager.stageIconList[j]);
						stageIcon.transform.parent = stageIconManager.stageIconList[j].transform.parent;
						stageIcon.transform.localScale = stageIconManager.stageIconList[j].transform.localScale;
						stageIcon.transform.localPosition = stageIconManager.stageIconList[j].transform.localPosition + Vector3.up * i * CopyOffsetY;
						stageIcon.stageIndex = stageIndex;
						stageIcon.name = stageIcon.stageIndex.ToString();
						stageIcon.imageIndex = imageIndex;
						stageIcon.stageSelectManager = stageSelectManager;
						stageIcon.Init();
						oldStageIconList.Add(stageIcon);
					}
				}
			}
		}
		// Places the drag limit UpperOffsetY above the last copy, which needs at least one copy to
		// exist.
		oldDragUpper.transform.localPosition = new Vector3(0f, oldStageIconList[oldStageIconList.Count - 1].transform.localPosition.y + UpperOffsetY, 0f);
		for (int k = 0, count = stageIconManager.stageIconList.Count; k < count; k++)
		{
			if (stageIconManager.stageIconList[k] != null)
			{
				stageIconManager.stageIconList[k].gameObject.SetActive(false);
			}
		}
		// Swaps the hidden templates for the copies so later steps, such as touch position and
		// Facebook icons, work on the copies.
		stageIconManager.stageIconList.Clear();
		stageIconManager.stageIconList.AddRange(oldStageIconList);
	}

	private void InitTouchMovePos()
	{
		stageSelectManager.targetStageIcon = null;
		int stageNumber = WorldManager.GetStageNumber();
		// When every stage has stars, the stored stage number is past the total, and this is the
		// world holding the last stage, the view steps back to the last real stage. With stageMax
		// 50 and a total of 120, the last stage is in world (119 / 50) = 2.
		if (WorldManager.GetStageTotal() == WorldManager.GetStageStarsCount() && WorldManager.GetStageTotal() < stageNumber && WorldManager.GetWorldNumber() == (WorldManager.GetStageTotal() - 1) / CurrentStageMap.stageMax)
		{
			stageNumber--;
		}
		for (int i = 0, count = stageIconManager.stageIconList.Count; i < count; i++)
		{
			if (stageIconManager.stageIconList[i].stageIndex == stageNumber)
			{
				stageSelectManager.targetStageIcon = stageIconManager.stageIconList[i];
				break;
			}
		}
		// Falls back to the first icon when no icon carries the stage number.
		if (stageSelectManager.targetStageIcon == null)
		{
			stageSelectManager.targetStageIcon = stageIconManager.stageIconList[0];
		}
		pos = stageSelectManager.targetStageIcon.transform.localPosition;
		pos.x = -pos.x;
		pos.y = -pos.y;
		// Converts the icon position into the parent's scaled space. The result is negated so that
		// the camera or panel can move opposite to it.
		pos *= stageIconManager.transform.localScale.x;
		if (touchMove != null)
		{
			touchMove.camera.transform.localPosition = -pos;
			AnalyticsManager.SendScreenView("StageMap" + mapNo);
		}
		else if (oldDraggablePanel != null)
		{
			// The old panel scrolls only vertically and never above its origin.
			pos.x = 0f;
			if (pos.y > 0f)
			{
				pos.y = 0f;
			}
			oldDraggablePanel.gameObject.transform.localPosition = pos;
			Vector4 baseClipRegion = oldDraggablePanel.baseClipRegion;
			// Shifts the clip region by the opposite of the panel offset so the visible window
			// stays where it was.
			baseClipRegion.y = -pos.y;
			oldDraggablePanel.baseClipRegion = baseClipRegion;
			AnalyticsManager.SendScreenView("EventMap");
		}
	}

	private void InitNextStageMotion()
	{
		// One-shot flag: it is cleared here so the animation plays only on the first map load
		// after SetNextStageMotion.
		if (!autoNextStageOpen)
		{
			return;
		}
		autoNextStageOpen = false;
		int stageNumber = WorldManager.GetStageNumber();
		// Icons are indexed within the world, so stage 57 with stageMax 50 uses index 6.
		StageIcon stageIcon = stageIconManager.stageIconList[(stageNumber - 1) % CurrentStageMap.stageMax];
		if (!stageIcon.lockIcon.gameObject.activeSelf)
		{
			stageIcon.lockIcon.gameObject.SetActive(true);
		}
		if (stageIcon.sprite.gameObject.activeSelf)
		{
			stageIcon.sprite.gameObject.SetActive(false);
		}
		// The lock spins twice over one second after a 0.5 s delay. When the spin ends, iTween
		// calls PlayStageParticle on this object by name, while the lock shrinks to nothing over
		// 1.5 s.
		iTween.RotateTo(stageIcon.lockIcon.gameObject, iTween.Hash("z", 720, "time", 1f, "delay", 0.5f, "oncomplete", "PlayStageParticle", "oncompletetarget", gameObject));
		iTween.ScaleTo(stageIcon.lockIcon.gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 1.5f, "delay", 0.5f));
	}

	private void PlayStageParticle()
	{
		int stageNumber = WorldManager.GetStageNumber();
		StageIcon stageIcon = stageIconManager.stageIconList[(stageNumber - 1) % CurrentStageMap.stageMax];
		Vector3 localPosition = stageIcon.transform.localPosition;
		localPosition.x *= stageIconManager.transform.localScale.x;
		localPosition.y *= stageIconManager.transform.localScale.y;
		// A z of -100 puts the burst in front of the icon in the parent's scaled space.
		localPosition.z = -100f;
		stageParticle.transform.localPosition = localPosition;
		stageParticle.Play();
		MainManager.instance.PlaySound(MainManager.SoundType.StageOpen);
		if (!stageIcon.sprite.gameObject.activeSelf)
		{
			stageIcon.sprite.gameObject.SetActive(true);
		}
		Vector3 localScale = stageIcon.sprite.transform.localScale;
		// Keeps the original scale so the sprite can grow back to it from zero with a bounce. When
		// that ends, SetNextStageReadyWindow is called on stageSelectManager.
		stageIcon.sprite.transform.localScale = Vector3.zero;
		stageSelectManager.stageIcon = stageIconManager.stageIconList[(stageNumber - 1) % CurrentStageMap.stageMax];
		iTween.ScaleTo(stageIcon.sprite.gameObject, iTween.Hash("x", localScale.x, "y", localScale.y, "z", localScale.z, "time", 1.5f, "oncomplete", "SetNextStageReadyWindow", "oncompletetarget", stageSelectManager.gameObject, "easetype", iTween.EaseType.easeOutBounce));
	}

	/// <summary>
	/// Meant to be called before the map loads so that the next Start plays the unlock animation.
	/// </summary>
	public static void SetNextStageMotion()
	{
		autoNextStageOpen = true;
	}

	private void InitCatIcon()
	{
		if (catIcon != null)
		{
			if (SaveData.instance.data.stageStars.Count <= 0)
			{
				catIcon.gameObject.SetActive(false);
				return;
			}
			catIcon.ChangeCatCage();
			// catScale is kept for MoveCatIconPoint.
			catScale = catIcon.catSprite.width * stageIconManager.transform.localScale.x;
			float distance = catScale * 3f;
			pos = stageSelectManager.targetStageIcon.transform.localPosition;
			// Random offset between -distance and -distance / 2. For example, a scaled width of 50
			// gives distance 150 and an offset from -150 to -75.
			pos.x += distance * 0.5f * UnityEngine.Random.value - distance;
			pos.y += distance * 0.5f * UnityEngine.Random.value - distance;
			pos.z = catIcon.transform.localPosition.z;
			catIcon.transform.localPosition = pos;
			// Walls are half the background size, expressed in the icon parent's unscaled units.
			catIcon.InitWall(backgroundLoader.transform.localScale.x * 0.5f / stageIconManager.transform.localScale.x, backgroundLoader.transform.localScale.y * 0.5f / stageIconManager.transform.localScale.y, 0f, 0f);
			catIcon.CheckCollisionWall();
		}
	}

	public void MoveCatIconPoint(Vector3 pos)
	{
		if (catIcon != null)
		{
			// Stops the cat one cat width short of the touch on the side it comes from. A touch at
			// x 200 with the cat at 100 and catScale 50 targets 150.
			pos.x = !(pos.x > catIcon.transform.localPosition.x) ? pos.x + catScale : pos.x - catScale;
			catIcon.SetTouchVelocity(pos, false);
		}
	}

	private void SetFacebookIcon()
	{
		// Facebook pictures are only shown in normal mode and when there are icons to attach them
		// to.
		if (DiamondShop.FacebookFlag && WorldManager.worldMode == WorldManager.Mode.Normal && FB.IsLoggedIn && stageIconManager.stageIconList != null && stageIconManager.stageIconList.Count > 0)
		{
			FacebookManager.PostScore(SaveData.instance.data.stageStars.Count, null);
			// Posts the number of stages with stars as the score, then fetches the player's own
			// picture into GetMe.
			FacebookManager.GetPicture(FacebookManager.Fields.me.ToString(), FacebookManager.PictureType.normal, GetMe);
		}
	}

	private void GetMe(string id, FBResult picture)
	{
		int clearedCount = SaveData.instance.data.stageStars.Count;
		// When every stage is cleared, the picture stays on the last stage's icon rather than
		// wrapping past it.
		if (clearedCount == StageData.stageTotal)
		{
			clearedCount = StageData.stageTotal - 1;
		}
		int count = stageIconManager.stageIconList.Count;
		int iconIndex = (count == 0) ? 0 : clearedCount % count;
		// The picture goes on the icon for the next stage to play, and only when that stage
		// belongs to this world. With 50 icons and 73 cleared in world 1, 73 lies in 50..99, so
		// icon index 23 gets it.
		if (iconIndex < count && stageIconManager.stageIconList[iconIndex] != null && !picture.Texture.isBogus() && StageData.worldNumber * count <= clearedCount && clearedCount < (StageData.worldNumber + 1) * count)
		{
			stageIconManager.stageIconList[iconIndex].SetFriendIcon(picture.Texture);
		}
		// Friend lookups start only after the player's own picture has been handled.
		GetFriend();
	}

	private void GetFriend()
	{
		FacebookManager.GetFriends(facebookIconLimit, GetFriendResult, FacebookManager.Fields.score);
	}

	private void GetFriendResult(FBResult fbr)
	{
		if (fbr != null)
		{
			// Kept in a field so that GetPictureResult can match each returned picture to a
			// friend's score.
			friends = FBResultCustom.Deserialize(fbr);
			if (friends != null && friends.data != null && friends.data.Length > 0)
			{
				List<string> list = new List<string>();
				for (int i = 0, count = friends.data.Length; i < count; i++)
				{
					// The player's own entry is skipped because GetMe already placed that picture.
					if (friends.data[i].user != null && friends.data[i].user.id != FB.UserId)
					{
						list.Add(friends.data[i].user.id);
					}
				}
				FacebookManager.GetPicture(FacebookManager.PictureType.normal, GetPictureResult, list.ToArray());
			}
		}
	}

	private void GetPictureResult(string id, FBResult picture)
	{
		// Relies on the friend list stored in friends by GetFriendResult; callbacks that arrive
		// before it is filled do nothing.
		if (friends == null || friends.data == null || friends.data.Length <= 0)
		{
			return;
		}
		for (int i = 0; i < friends.data.Length; i++)
		{
			Debug.Log(friends.data[i].first_name);
			if (friends.data[i].user == null || friends.data[i].user.id != id)
			{
				continue;
			}
			int score = friends.data[i].score;
			// Same mapping as GetMe, using the friend's score in place of the player's cleared
			// count.
			if (score == StageData.stageTotal)
			{
				score = StageData.stageTotal - 1;
			}
			int count = stageIconManager.stageIconList.Count;
			int iconIndex = (count == 0) ? 0 : score % count;
			if (iconIndex < count && stageIconManager.stageIconList[iconIndex] != null && !picture.Texture.isBogus() && StageData.worldNumber * count <= score && score < (StageData.worldNumber + 1) * count)
			{
				stageIconManager.stageIconList[iconIndex].SetFriendIcon(picture.Texture);
			}
			// Only the first friend whose id matches is used.
			break;
		}
	}
}
