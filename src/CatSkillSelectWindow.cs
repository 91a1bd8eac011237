/*
 * Holds the skill window's parts, the chosen skill dog's number and identity, and the dog used on
 * a stage.
 */
using UnityEngine;

public class CatSkillSelectWindow : MonoBehaviour {
	public static Tbl_User_Item UseCat;			// ステージで使うわんこ

	public CatSkillButton catSkillButton;
	public MessageWindow catSelectWindow;
	[HideInInspector]
	public int SaveSkillCatNo;
	[HideInInspector]
	public int SaveSkillCatIdentity;
}
