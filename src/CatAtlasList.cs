/*
 * Holds the dog atlases in dog-number order; GetAtlas maps number 1 to index 0 and returns null
 * outside 1..Count.
 */
using UnityEngine;
using System.Collections.Generic;

public class CatAtlasList : MonoBehaviour {
	public List<UIAtlas> catAtlas = new List<UIAtlas>();	// わんこ番号順
	public UISprite normalSprite;
	public UIAtlas shopAtlas;

	public UIAtlas GetAtlas(int catNo) {
		return catNo >= 1 && catNo <= catAtlas.Count ? catAtlas[catNo - 1] : null;
	}
}
