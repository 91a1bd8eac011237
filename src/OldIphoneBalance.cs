/*
 * Holds a position, an object and a Y value as inspector data, with no behaviour.
 */
using UnityEngine;

public class OldIphoneBalance : MonoBehaviour {
	public Vector3 newPosition;
	public GameObject iPhoneBalanceObject;
	public float balancePosY;
}
