/*
 * Opens and closes a panel by scaling its y axis with iTween between almost zero and one. Open and
 * Close do nothing while a tween runs or when the window is already in the requested state.
 * tweenFinish is cleared when a tween starts and set again in its completion method. When opening
 * ends, the listed children are shown, openFinish runs and each target receives its open message.
 * Closing hides the children at its start and sends the close messages at its end.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class Window : MonoBehaviour {

	// 開いたり閉じたりするときの意思の時間
	public float openCloseTime ;

	// tweenが始まったら非表示になるオブジェクト
	public List<GameObject> tweenInvisibleObjects ;

	// minorTweenが終わった後に行うメソッドを呼ぶためのクラス
	[System.Serializable]
	public class SendGameObject {
		public GameObject gameObject ;
		public string openCompleteSendMethod ;
		public string closeCompleteSendMethod ;
	}
	public List<SendGameObject> sendGameObjects ;

	// openが完了したときに呼ばれるメソッド
	public System.Action openFinish ;

	public bool openFlag ;
	private bool tweenFinish = true ;

	private void Awake () {
		Init() ;
	}

	private void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void Init() {
		if(!gameObject.activeSelf)
			gameObject.SetActive( true ) ;

		// Init activates the object and collapses it to zero height, but leaves openFlag
		// unchanged.
		transform.localScale = new Vector3(1, 0, 1) ;

		for(int i=0; i<tweenInvisibleObjects.Count; i++) {
			tweenInvisibleObjects[i].gameObject.SetActive( false ) ;
		}

	}

	public void Open() {
		if(openFlag == true || tweenFinish == false)
			return ;

		openFlag = true ;
		tweenFinish = false ;

		// Open starts from the same tiny y that Close tweens back to, not from Init's exact 0.
		transform.localScale = new Vector3(1, 0.00001f, 1) ;

		Hashtable hash = new Hashtable() ;
		hash.Add("y", 1f) ;
		hash.Add("time", openCloseTime) ;
		hash.Add("islocal", true) ;
		hash.Add("easetype", iTween.EaseType.linear) ;
		// iTween calls OpenTweenFinish by name on this GameObject, so renaming that method would
		// leave tweenFinish false and lock the window.
		hash.Add("oncomplete", "OpenTweenFinish") ;
		hash.Add("oncompletetarget", gameObject) ;
		iTween.ScaleTo(gameObject, hash) ;

	}

	// オープンのいーじんぐが終わったら呼ばれるメソッド
	private void OpenTweenFinish() {
		for(int i=0; i<tweenInvisibleObjects.Count; i++) {
			tweenInvisibleObjects[i].gameObject.SetActive( true ) ;
		}

		// openFinish
		if(openFinish != null)
			openFinish() ;

		// Entries with an empty method name are skipped, so an entry can react to opening only or
		// to closing only.
		for(int i=0; i<sendGameObjects.Count; i++) {
			if(string.IsNullOrEmpty(sendGameObjects[i].openCompleteSendMethod) == false)
				sendGameObjects[i].gameObject.SendMessage( sendGameObjects[i].openCompleteSendMethod ) ;
		}

		tweenFinish = true ;
	}

	public void Close() {

		if(openFlag == false || tweenFinish == false)
			return ;

		openFlag = false ;
		tweenFinish = false ;

		Hashtable hash = new Hashtable() ;
		hash.Add("y", 0.00001f) ;
		hash.Add("time", openCloseTime) ;
		hash.Add("islocal", true) ;
		hash.Add("easetype", iTween.EaseType.linear) ;
		hash.Add("oncomplete", "CloseTweenFinish") ;
		hash.Add("oncompletetarget", gameObject) ;
		iTween.ScaleTo(gameObject, hash) ;

		// The children are hidden as the close tween starts, and again when it ends.
		for(int i=0; i<tweenInvisibleObjects.Count; i++) {
			tweenInvisibleObjects[i].gameObject.SetActive( false ) ;
		}

	}

	// クローズのいーじんぐが終わったら呼ばれるメソッド
	private void CloseTweenFinish() {

		for(int i=0; i<tweenInvisibleObjects.Count; i++) {
			tweenInvisibleObjects[i].gameObject.SetActive( false ) ;
		}

		for(int i=0; i<sendGameObjects.Count; i++) {
			if(string.IsNullOrEmpty(sendGameObjects[i].closeCompleteSendMethod) == false)
				sendGameObjects[i].gameObject.SendMessage( sendGameObjects[i].closeCompleteSendMethod ) ;
		}

		tweenFinish = true ;
	}
}
