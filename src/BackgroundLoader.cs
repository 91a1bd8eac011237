using UnityEngine;
using Cross;

/// <summary>
/// 背景画像を設定する
/// リソースから画像名を指定し存在していればマテリアルを作成、mainTextureを設定しオブジェクトを有効化する。
/// 存在していなければオブジェクトを非アクティブ化する。
/// </summary>
public class BackgroundLoader : MonoBehaviour {
    /// <summary>
    /// When true, Start applies the background once and clears the flag, so a later Start-time
    /// check does nothing.
    /// </summary>
    public bool init;
    /// <summary>
    /// 背景番号
    /// </summary>
    public int bgNo;
    /// <summary>
    /// 背景名
    /// </summary>
    public string bgName;
    /// <summary>
    /// コピー元のマテリアル
    /// </summary>
    public Material material;

    /// <summary>
    /// 生成時
    /// </summary>
    void Start() {
        if ( init ) {
            init = false;
            Set();
        }
    }

    /// <summary>
    /// 設定する
    /// </summary>
    public void Set() {
        // The resource name is the prefix followed by the number, for example "bg" and 3 give
        // "bg3".
        string img_name = bgName + bgNo;
        TextAsset t = Resources.Load(img_name, typeof(TextAsset)) as TextAsset;
        if (t != null) {
            // A copy of the material is assigned, so setting mainTexture below leaves the shared
            // source material unchanged.
            gameObject.GetComponent<Renderer>().sharedMaterial = (Material)GameObject.Instantiate(material);
            gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture = TextureCustom.ToTexture2D(t, FilterMode.Bilinear);
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 背景番号を設定し、背景を設定する
    /// </summary>
    /// <param name="bgNo"></param>
    public void Set(int bgNo) {
        this.bgNo = bgNo;
        Set();
    }
}
