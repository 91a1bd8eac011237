/*
 * Drives one dog on screen. ChangeCatCage loads the caged dog's number, identity, size and
 * picture. InitWall sets the box the dog is kept inside, and SetTouchVelocity gives it a point to
 * walk to. Update steps toward that point, clamps the dog to the box and, for a dog with a bowl,
 * eats food every few seconds.
 */
using UnityEngine;

/// <summary>
/// A dog on screen: which dog it is, its picture, and its walk inside the walls.
/// </summary>
public class CatManager : MonoBehaviour {
	private const float Speed = 4f;				// 1フレームの移動量
	private const float EatInterval = 3f;		// エサを1つ食べる間隔(秒)

	public int catNo;
	public int identityNo;
	public float scale = 1;						// 1で成犬
	public UISprite catSprite;
	public BowlManager bowlManager;				// ケージのわんこのみ

	private float wallX, wallY, centerX, centerY;
	private Vector3 target;
	private bool moving;
	private float eatTime;

	public static string GetImageName(int catNo, int pattern) {
		return "cat_" + catNo + "_" + pattern;
	}

	// ケージのわんこに切り替える
	public void ChangeCatCage() {
		Tbl_User_Item item = SaveData.instance.oRMAccess.GetDataItemOne(ORMAccess.CategoryType.Cat, ORMAccess.UseFlagType.Cage1);
		if (item == null) {
			return;
		}
		catNo = item.item_id;
		identityNo = item.state03;
		scale = item.scale / 100f;
		catSprite.atlas = MainManager.instance.catAtlasList.GetAtlas(catNo);
		catSprite.spriteName = GetImageName(catNo, 1);
	}

	// 壁は中心から左右 x、上下 y
	public void InitWall(float x, float y, float centerX, float centerY) {
		wallX = x;
		wallY = y;
		this.centerX = centerX;
		this.centerY = centerY;
	}

	public void CheckCollisionWall() {
		Vector3 pos = transform.localPosition;
		// Before InitWall all four bounds are 0, so the clamp pins the dog to the centre at the
		// origin.
		pos.x = System.Math.Clamp(pos.x, centerX - wallX, centerX + wallX);
		pos.y = System.Math.Clamp(pos.y, centerY - wallY, centerY + wallY);
		transform.localPosition = pos;
	}

	// その点に向かって歩く
	public void SetTouchVelocity(Vector3 pos, bool run) {
		target = pos;
		// Keeping the current depth means the walk only covers x and y.
		target.z = transform.localPosition.z;
		moving = true;
	}

	void Update() {
		// eatTime only grows while the bowl can be eaten from, and it keeps its value while the
		// bowl cannot.
		if (bowlManager != null && bowlManager.CanEat()) {
			eatTime += Time.deltaTime;
			if (eatTime >= EatInterval) {
				eatTime = 0;
				bowlManager.EatFood();
			}
		}
		if (!moving) {
			return;
		}
		Vector3 rest = target - transform.localPosition;
		float distance = (float)System.Math.Sqrt(rest.x * rest.x + rest.y * rest.y);
		// Within one step the dog lands exactly on the point and stops. From 10 units away it
		// takes two 4-unit steps and then snaps the last 2.
		if (distance <= Speed) {
			transform.localPosition = target;
			moving = false;
		} else {
			transform.localPosition += rest * (Speed / distance);
		}
		CheckCollisionWall();
	}
}
