/*
 * Stores the dog number, identity and size percent it is opened with, then shows its window.
 */
using UnityEngine;

public class CatStatusWindow : MonoBehaviour {
	public MessageWindow catStatusWindow;
	public int catNo;
	public int identityNo;
	public int scalePercent;

	public void Open(int catNo, int identityNo, int scalePercent) {
		this.catNo = catNo;
		this.identityNo = identityNo;
		this.scalePercent = scalePercent;
		catStatusWindow.Open();
	}
}
