using UnityEngine;

/// <summary>
/// A window that shows itself while openFlag is set.
/// </summary>
public class MessageWindow : MonoBehaviour {
	public string text;
	private bool open;

	public bool openFlag {
		get { return open; }
		set {
			open = value;
			gameObject.SetActive(value);
		}
	}

	void Awake() {
		gameObject.SetActive(open);
	}

	public void Open() {
		openFlag = true;
	}

	public void Close() {
		openFlag = false;
	}
}
