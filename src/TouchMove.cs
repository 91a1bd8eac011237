/*
 * Holds one public Camera reference and defines no other behaviour.
 */
using UnityEngine;

// ドラッグで動かすマップのカメラ
public class TouchMove : MonoBehaviour {
	public Camera camera;
}
