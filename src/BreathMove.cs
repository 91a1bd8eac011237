using UnityEngine;

/// <summary>
/// Breathing motion: the scale swings around sclDef on each axis.
/// </summary>
public class BreathMove : MonoBehaviour {
	public Vector3 sclMoveRadius;
	public Vector3 sclMoveSpeed;
	public Vector3 sclDef;

	void Update() {
		transform.localScale = new Vector3(
			sclDef.x + sclMoveRadius.x * (float)System.Math.Sin(Time.time * sclMoveSpeed.x),
			sclDef.y + sclMoveRadius.y * (float)System.Math.Sin(Time.time * sclMoveSpeed.y),
			sclDef.z + sclMoveRadius.z * (float)System.Math.Sin(Time.time * sclMoveSpeed.z));
	}
}
