// Stand-in for the iTween animation library: moves, scales or rotates a transform over
// delay + time seconds of frames, ends on the exact target, then sends 'oncomplete' to
// 'oncompletetarget' (default: the tweened object).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeOutQuart, easeOutBounce }

	private enum Kind { Move, Scale, Rotate }

	private Kind kind;
	private Hashtable args;
	private Vector3 start, end;
	private float elapsed;
	private bool begun;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Launch(target, Kind.Move, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		Launch(target, Kind.Scale, args);
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		Launch(target, Kind.Rotate, args);
	}

	private static void Launch(GameObject target, Kind kind, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
	}

	private Vector3 Value {
		get { return kind == Kind.Move ? transform.localPosition : kind == Kind.Scale ? transform.localScale : transform.localEulerAngles; }
		set {
			if (kind == Kind.Move)
				transform.localPosition = value;
			else if (kind == Kind.Scale)
				transform.localScale = value;
			else
				transform.localEulerAngles = value;
		}
	}

	private float Number(string key, float otherwise) {
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
	}

	void Update() {
		elapsed += Time.deltaTime;
		float delay = Number("delay", 0);
		if (elapsed < delay)
			return;
		if (!begun) {
			begun = true;
			start = Value;
			// Moves and rotations take their target only from "scale", x, y and z here as well,
			// while iTween itself reads "position" for MoveTo and "rotation" for RotateTo.
			end = args.ContainsKey("scale") ? (Vector3)args["scale"] : start;
			end = new Vector3(Number("x", end.x), Number("y", end.y), Number("z", end.z));
		}
		float time = Number("time", 1);
		float t = time <= 0 ? 1 : Math.Min(1, (elapsed - delay) / time);
		if (t >= 1) {
			Value = end;
			Destroy(this);
			if (args.ContainsKey("oncomplete")) {
				GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
				target.SendMessage((string)args["oncomplete"], null, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}
		Value = start + (end - start) * Ease(t);
	}

	private float Ease(float t) {
		// No easetype gives linear easing in this stub, where iTween defaults to easeOutExpo.
		EaseType ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		if (ease == EaseType.easeOutQuart)
			return 1 - (float)Math.Pow(1 - t, 4);
		if (ease != EaseType.easeOutBounce)
			return t;
		if (t < 1 / 2.75f)
			return 7.5625f * t * t;
		if (t < 2 / 2.75f)
			return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
		if (t < 2.5f / 2.75f)
			return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
		return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
	}
}
