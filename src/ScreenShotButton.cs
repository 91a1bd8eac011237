/*
 * Captures a screenshot to a path that depends on the platform and waits for the file to appear.
 * It then loads the file into a preview texture and fills the share window and share button with
 * localized text and the image path. During the capture, the front panel is moved off-screen and
 * restored afterwards. The click flag blocks a second capture until CaptureEnd or an early exit
 * clears it. TextureZoom toggles a tweened zoomed preview, guarded by zoomAnim.
 */
using System;
using UnityEngine;
using System.Collections;
using Cross.Android;

public class ScreenShotButton : MonoBehaviour {
	private const string folderName = "DogLife";
	private const string ssName = "";
	private const string extension = ".png";
	/// <summary>
	/// The front panel is moved down by this amount during capture so it is left out of the shot.
	/// </summary>
	private const float PanelOffsetY = 10000f;

	private const string AndroidURL = "http://share-link.example/UK/S/hdwas";
	private const string iOSURL = "http://share-link.example/UK/S/dgjkf";
	private const string line1Jp = "可愛いわんこがいっぱいだよ！";
	private const string line1En = "Cute Dog's Life!";
	private const string line2Jp = "いっしょにあそぼう！！";
	private const string line2En = "Let's play together!";
	private const string tag = "#doglife_game";

	[SerializeField] UITexture targetTexture;
	[SerializeField] UIPanel frontPanel;
	[SerializeField] MessageWindow screenShotWindow;
	[SerializeField] ScreenShotShareButton screenShotShareButton;
	[SerializeField] UILabel screenShotShareButtonLabel;
	bool click;
	string path = string.Empty;
	string fileName = string.Empty;
	string folderPath = string.Empty;
	float textureHeight;

	bool zoom;
	bool zoomAnim;
	[SerializeField] GameObject zoomFilter;

	private string AbsoluteFolderPath{
		get{
			return UserData.ExternalStorageDirectory + folderPath;
		}
	}

	private string AbsolutePath{
		get{
			// The wait loop and the file reads use this path: the external storage folder on
			// Android, and persistentDataPath elsewhere.
			return (Application.platform == RuntimePlatform.Android ? AbsoluteFolderPath : Application.persistentDataPath) + "/" + fileName;
		}
	}
	
	void Start () {
		folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/" + folderName;
		textureHeight = targetTexture.height;
	}
	
	void OnClick ()
	{
		if(click)
			return;
		click = true;
		SaveScreenShot();
	}

	public void SaveScreenShot()
	{
		if(targetTexture == null)
			return;

		// A timestamp accurate to the second names the file; any existing file with that name is
		// deleted below, so the wait loop cannot find a stale copy.
		string date = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
		fileName = ssName + date + extension;
		path = string.Empty;
		switch(Application.platform){
		case RuntimePlatform.IPhonePlayer: {
			path = fileName;
			break;
		}
		case RuntimePlatform.Android: {
			if(!System.IO.Directory.Exists(AbsoluteFolderPath))
			{
				try
				{
					System.IO.Directory.CreateDirectory(AbsoluteFolderPath);
				}
				catch
				{
					// If the folder can't be created, the capture is dropped and click is reset so
					// the button works again.
					click = false;
					return;
				}
			}
			// The relative capture path climbs four levels and then follows folderPath, so the
			// file is expected where AbsolutePath looks.
			string assetPath = "../../../.." + folderPath;
			path = assetPath + "/" + fileName;
			break;
		}
		default: {
			path = Application.persistentDataPath + "/" + fileName;
			break;
		}
		}

		if(string.IsNullOrEmpty(path)) {
			click = false;
			return;
		}
		
		// The preview stays hidden until CaptureEnd has loaded the new image.
		targetTexture.gameObject.SetActive(false);
		try{
			if(System.IO.File.Exists(AbsolutePath)){
				System.IO.File.Delete(AbsolutePath);
			}
		}catch{}
		
		if(frontPanel != null){
			frontPanel.transform.localPosition += Vector3.down*PanelOffsetY;
		}
		Application.CaptureScreenshot(path);
		Debug.Log("path:" + path);
		StartCoroutine(CaptureWait());
	}

	IEnumerator CaptureWait()
	{
		// Polls every frame with no limit; click stays true until CaptureEnd runs.
		while(!System.IO.File.Exists(AbsolutePath)){
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		CaptureEnd();
	}

	void CaptureEnd()
	{
		if(frontPanel != null){
			frontPanel.transform.localPosition += Vector3.up*PanelOffsetY;
		}
		ScanMedia(folderPath + "/" + fileName);

		byte[] bytes = System.IO.File.ReadAllBytes(AbsolutePath);

		Texture2D texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
		texture.Apply(true, true);
		texture.LoadImage(bytes);
		bytes = null;

		//古い型のテクスチャを開放
		TextureRelease();
		
		targetTexture.mainTexture = texture;
		targetTexture.MakePixelPerfect();
		// MakePixelPerfect sets the native size, and then the image is fitted to the height read
		// in Start. For example, with textureHeight 400 and a 1080x1920 image, the width becomes
		// 400*1080/1920 = 225, so the size is 225x400.
		if(targetTexture.width > targetTexture.height){
			float calHeight = textureHeight*targetTexture.height/targetTexture.width;
			targetTexture.SetDimensions((int)textureHeight, (int)calHeight);
		}
		else{
			float calWidth = textureHeight*targetTexture.width/targetTexture.height;
			targetTexture.SetDimensions((int)calWidth, (int)textureHeight);
		}
		
		targetTexture.gameObject.SetActive(true);

		screenShotWindow.openFlag = true;
		screenShotShareButton.url = string.Empty;
		// The share button receives the saved file path and a fixed text with store links, and its
		// url is cleared.
		screenShotShareButton.textureUrl = AbsolutePath;
		screenShotWindow.text = !MainManager.Japanese(true) ? (line1En + "\n" + line2En) : (line1Jp + "\n" + line2Jp);
		screenShotShareButton.text = (!MainManager.Japanese(true) ? (line1En + "\n\n" + line2En) : (line1Jp + "\n\n" + line2Jp));
		screenShotShareButton.text += "\n\nAndroid\n" + AndroidURL + "\n\niOS\n" + iOSURL + "\n\n"+tag;
		screenShotShareButtonLabel.text = !MainManager.Japanese(true) ? "SHARE" : "シェアする！";
		click = false;
	}
	
	void ScanMedia(string fileName) {
		// Asks the Android media scanner to index the new PNG at the external storage directory
		// plus folderPath and fileName.
		using (AndroidJavaClass plugins = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = plugins.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext")) {
					using (AndroidJavaClass plugin = new AndroidJavaClass("android.media.MediaScannerConnection")) {
						using (AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment")) {
							using (AndroidJavaObject storageDirectory = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory")) {
								string dir = storageDirectory.Call<string>("toString") + fileName;
								Debug.Log("search path : " + dir);

								plugin.CallStatic("scanFile", context, new string[]{ dir }, new string[]{ "image/png" }, null);
							}
						}
					}
				}
			}
		}
	}

	void TextureRelease()
	{
		if(targetTexture.mainTexture != null){
			Destroy(targetTexture.mainTexture);
		}
	}

	void TextureZoom()
	{
		if(zoomAnim)
			return;
		zoomAnim = true;
		zoomFilter.SetActive(true);
		// Zooming in moves the preview to y 46, z -200 and doubles its scale, and zooming back
		// returns it to y 133, z 0 and scale 1. The move's callback clears zoomAnim, and only the
		// zoom-back hides the filter.
		iTween.MoveTo(targetTexture.gameObject, iTween.Hash("y", !zoom ? 46f : 133, "z", !zoom ? -200f : 0, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuart, "oncompletetarget", gameObject, "oncomplete", !zoom ? "ZoomEnd" : "ZoomBackEnd"));
		iTween.ScaleTo(targetTexture.gameObject, iTween.Hash("scale", !zoom ? Vector3.one*2f : Vector3.one, "islocal", true, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuart));
		zoom = !zoom;
	}

	void ZoomEnd()
	{
		zoomAnim = false;
	}

	void ZoomBackEnd()
	{
		zoomAnim = false;
		zoomFilter.SetActive(false);
	}
}
