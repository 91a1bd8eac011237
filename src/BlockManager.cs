/*
 * Holds counts of a stage's mission blocks and a boss flag as plain fields, with no behaviour of
 * its own.
 */
using UnityEngine;

// ステージのミッションに関わるブロックの数
public class BlockManager : MonoBehaviour {
	public int plateTotal;
	public int clearBlockExist;
	public int enemyTotal;
	public int flowerNeed;
	public int ribbonTotal;
	public int loopPlateTotal;
	public bool bossFlag;
}
