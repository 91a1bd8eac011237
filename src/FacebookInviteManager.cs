/*
 * Opens the heart invite window it has been given.
 */
using UnityEngine;

public class FacebookInviteManager : MonoBehaviour {
	public MessageWindow heartInviteWindow;

	public void OpenFacebookInviteWindowHeart() {
		heartInviteWindow.Open();
	}
}
