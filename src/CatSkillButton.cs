/*
 * Remembers which saved dog row a skill button acts for.
 */
using UnityEngine;

public class CatSkillButton : MonoBehaviour {
	[HideInInspector]
	public Tbl_User_Item cat;						// スキルを使うわんこ

	public void SetCat(Tbl_User_Item item, bool select) {
		cat = item;
	}
}
