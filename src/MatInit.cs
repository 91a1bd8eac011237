/*
 * Starts a measurement session once per process from the two serialized IDs, and then lets any
 * code report purchases with revenue. If both IDs are not set, setup is skipped, and Purchase does
 * nothing until a session has started.
 */
using UnityEngine;

public class MatInit : MonoBehaviour {
	/// <summary>
	/// This field is static, so a second instance in a later scene skips setup.
	/// </summary>
	static bool init = false;
	[SerializeField]
	string advertiserId = string.Empty;
	[SerializeField]
	string conversionKey = string.Empty;
	
	void Start () {
		if(init) return;
		if(string.IsNullOrEmpty(advertiserId) || string.IsNullOrEmpty(conversionKey))
			return;
		//MatInit
		MATBinding.Init(advertiserId, conversionKey);
		MATBinding.MeasureSession();
		init = true;
	}
	
    public static void Purchase(double revenue, string currencyCode, string refId){
		if(!init) return;
		if(SaveData.instance != null && SaveData.instance.data != null)
			MATBinding.SetUserId(SaveData.instance.data.user_id.ToString());
		MATBinding.MeasureActionWithRevenue("Purchase", revenue,
		                                    currencyCode, refId);
	}
}
