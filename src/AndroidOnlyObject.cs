using UnityEngine ;

using Cross ;

/// <summary>
/// 
/// Androidのみに付けるスクリプト
/// SKUにて検査に通して出荷するためAndroidファイルでは消さない
/// 
/// </summary>
public class AndroidOnlyObject : MonoBehaviour {

}
