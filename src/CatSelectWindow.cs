/*
 * Keeps the dog icons chosen for pairing in a two-slot array and computes, each frame, the
 * heartbeat scale shared by the selected hearts.
 */
using UnityEngine;

/// <summary>
/// The row of dog icons: buying a dog, and picking two dogs to pair.
/// </summary>
public class CatSelectWindow : MonoBehaviour {
	private const float HeartPulse = 0.1f;
	private const float HeartSpeed = 6f;

	[HideInInspector]
	public Vector3 heartScale;						// 選択中ハートの鼓動
	public bool couplingFlag;						// 相性モード
	public CatIcon[] couplingCatList = new CatIcon[2];
	public Cross.Android.BillingControllerCustom catBuyButton;
	public BuyDiamondButton diamondButton;
	public UILabel valueLabel;

	void Update() {
		// The value runs from -0.1 to 0.1 on every axis, repeating about once a second.
		heartScale = Vector3.one * (HeartPulse * (float)System.Math.Sin(Time.time * HeartSpeed));
	}

	/// <summary>
	/// The icon goes into the first empty slot; when both slots are taken it is not added.
	/// </summary>
	public void AddCouplingCatArray(CatIcon icon) {
		for (int i = 0; i < couplingCatList.Length; i++) {
			if (couplingCatList[i] == null) {
				couplingCatList[i] = icon;
				return;
			}
		}
	}

	/// <summary>
	/// Every slot holding the icon is cleared; an icon that is not listed changes nothing.
	/// </summary>
	public void RemoveCouplingCatArray(CatIcon icon) {
		for (int i = 0; i < couplingCatList.Length; i++) {
			if (couplingCatList[i] == icon) {
				couplingCatList[i] = null;
			}
		}
	}
}
