// Stand-in for the engine's UI kit (widgets, sprites, labels, inputs, panels, progress bars and
// the scale tween). Nothing is drawn: each widget keeps what it is given. A tap reaches a script
// as SendMessage("OnClick").
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	// Sprites keep their size here: their pictures are not loaded.
	public virtual void MakePixelPerfect() {
	}

	public void SetDimensions(int w, int h) {
		width = w;
		height = h;
	}
}

public class UIAtlas : MonoBehaviour {
}

public class UISprite : UIWidget {
	public string spriteName;
	public UIAtlas atlas;
	public float fillAmount = 1;
}

public class UILabel : UIWidget {
	public string text = string.Empty;
}

public class UITexture : UIWidget {
	public Texture mainTexture;

	public override void MakePixelPerfect() {
		if (mainTexture != null)
			SetDimensions(mainTexture.width, mainTexture.height);
	}
}

public class UIInput : MonoBehaviour {
	public UILabel label;
	private string current = string.Empty;

	// The value shows on the label.
	public string value {
		get { return current; }
		set {
			current = value;
			if (label != null)
				label.text = value;
		}
	}

	public string text {
		get { return value; }
		set { this.value = value; }
	}
}

public class UIPopupList : MonoBehaviour {
	public static bool isOpen;
	public List<string> items = new List<string>();
}

public class UIPanel : MonoBehaviour {
	public Vector4 baseClipRegion;
}

public class UIProgressBar : MonoBehaviour {
	public static UIProgressBar current;
	public List<Action> onChange = new List<Action>();
	private float barValue;

	// Setting the value makes this bar current and calls its change targets.
	public float value {
		get { return barValue; }
		set {
			barValue = value;
			current = this;
			foreach (Action target in onChange.ToArray())
				target();
		}
	}
}

public class UIDragScrollView : MonoBehaviour {
}

// Moves the scale from 'from' to 'to' over 'duration' seconds of frames.
public class TweenScale : MonoBehaviour {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public float duration = 1;
	private float elapsed;
	private bool playing;

	public void ResetToBeginning() {
		elapsed = 0;
		transform.localScale = from;
	}

	public void PlayForward() {
		playing = true;
	}

	void Update() {
		if (!playing)
			return;
		elapsed += Time.deltaTime;
		float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
		transform.localScale = from + (to - from) * t;
		if (t >= 1)
			playing = false;
	}
}
