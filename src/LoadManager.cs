using UnityEngine;

/// <summary>
/// The loading curtain: fades out or in, then tells the scene manager.
/// </summary>
public class LoadManager : MonoBehaviour {
	private const float FadeTime = 0.5f;
	public UIWidget curtain;
	private float fade = -1;
	private bool fadeOut;

	public void StartFadeOut() {
		fadeOut = true;
		fade = 0;
		curtain.alpha = 0;
	}

	public void StartFadeIn() {
		fadeOut = false;
		fade = 0;
		curtain.alpha = 1;
	}

	void Update() {
		if (fade < 0) {
			return;
		}
		fade += Time.deltaTime;
		float t = System.Math.Min(fade / FadeTime, 1);
		curtain.alpha = fadeOut ? t : 1 - t;
		if (fade < FadeTime) {
			return;
		}
		fade = -1;
		if (fadeOut) {
			Global.scene.FinishFadeOut();
		} else {
			Global.scene.FinishFadeIn();
		}
	}
}
