/*
 * Names a method on an object; Send fires it through SendMessage, and a missing receiver is not an
 * error.
 */
using UnityEngine;

[System.Serializable]
public class CallMethod {
	public GameObject target;
	public string methodName;

	public void Send() {
		target.SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
	}
}
