using UnityEngine;

/// <summary>
/// A window that shows itself while openFlag is set; its text shows on its label.
/// </summary>
public class MessageWindow : MonoBehaviour {
	public UILabel label;
	private string shown;
	private bool open;

	public string text {
		get { return shown; }
		set {
			shown = value;
			if (label != null) {
				label.text = value;
			}
		}
	}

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
