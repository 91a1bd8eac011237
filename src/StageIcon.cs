using UnityEngine;

/// <summary>
/// One stage on the map: unlocked up to the stage after the last one with stars.
/// </summary>
public class StageIcon : MonoBehaviour {
	public int stageIndex;
	public int imageIndex;
	public StageSelectManager stageSelectManager;
	public UISprite sprite;
	public UISprite lockIcon;
	public UITexture friendIcon;
	[HideInInspector]
	public bool unlockFlag;

	public void Init() {
		unlockFlag = stageIndex <= WorldManager.GetStageNumber();
		sprite.spriteName = "frame_" + imageIndex + "_1";
		sprite.gameObject.SetActive(unlockFlag);
		lockIcon.gameObject.SetActive(!unlockFlag);
	}

	public void SetFriendIcon(Texture2D texture) {
		friendIcon.mainTexture = texture;
		friendIcon.gameObject.SetActive(true);
	}
}
