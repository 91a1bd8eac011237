/*
 * Manages rewarded video ads. Start registers the spot IDs and callbacks with the video plugin,
 * and Update loads each spot once its shop flag is on. SetShow stores an action and plays a loaded
 * spot, and OnComplete runs that action. Loaded state is kept per spot in loadedList at index spot
 * minus one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayButton : MonoBehaviour {
	public enum SpotType {
	 	Life = 1,
		Max,
	}
	
	const string media = "YOUR_ADSTIR_MEDIA_ID";
	List<int> spotList = new List<int>();
	List<bool> loadedList = new List<bool>();
	List<bool> initList = new List<bool>();

	AdstirVideoReward videoReward;
	bool was_paused = false;

	System.Action _action;

	// Use this for initialization
	public void Start () {
		spotList.Clear();
		loadedList.Clear();

		// Spot IDs are 1-based, so list index 0 holds spot 1.
		for(int spot = 0; spot < 1; ++spot) {
			spotList.Add(spot+1);
			loadedList.Add (false);
			initList.Add (false);
		}

		if(SaveData.instance != null && SaveData.instance.data != null && SaveData.instance.data.user_id > 0)
			AdstirVideoReward.SetMediaUserID(SaveData.instance.data.user_id.ToString());	

		AdstirVideoReward.Init(media, spotList.ToArray());
		AdstirVideoReward.OnLoad = OnLoad;
		AdstirVideoReward.OnFailToLoad = OnFailToLoad;
		AdstirVideoReward.OnComplete = OnComplete;
		AdstirVideoReward.OnCancel = OnCancel;
		AdstirVideoReward.OnClose = OnClose;
	}

	public void Load(int spot)
	{
		if(!GetLoaded (spot)) {
			AdstirVideoReward.Load(spot);
		}
	}

	public void Show(int spot)
	{
		if(GetLoaded (spot)) {
			AdstirVideoReward.Show(spot);
		}
	}

	public void OnLoad(int spot)
	{
		Debug.Log("Loaded.");
		SetLoaded (spot, true);
	}

	public void OnFailToLoad(int spot)
	{
		Debug.Log("Failed to load.");
		SetLoaded (spot, false);
		Load (spot);
	}

	public void OnComplete(int spot)
	{
		Debug.Log("Rewarded");
		// A watched ad is used up, so it must be loaded again before the next show; OnClose
		// requests that load.
		SetLoaded (spot, false);

		if(_action != null)
		{
			_action();
		}
		// Cleared so one reward action runs at most once.
		_action = null;
	}

	public void OnCancel(int spot)
	{
		Debug.Log("Canceld.");
		SetLoaded (spot, false);
	}

	public void OnClose(int spot)
	{
		Debug.Log("Interstitial Closed.");
		Load (spot);
	}

	public void OnApplicationPause()
	{
		Debug.Log("AndroidPause.");
		was_paused = true;
		AdstirVideoReward.AndroidPause();
	}

	public void Update()
	{
		// Resume is sent on the first frame after a pause, because OnApplicationPause only sets
		// the flag.
		if(was_paused) {
			Debug.Log("AndroidResume.");
			was_paused = false;
			AdstirVideoReward.AndroidResume();
		}

		if(0 < spotList.Count){
			for(int listId = 0, max = spotList.Count; listId < max; ++listId) {
				// initList stops this loop from loading a spot more than once.
				if(initList[listId])
					continue;
				
				bool flag = false;
				int id = listId + 1;
				// Only spot 1 (Life) has a gating flag here, so any other spot keeps flag false
				// and is never loaded by this loop.
				if(id == (int)PlayButton.SpotType.Life)
					flag = DiamondShop.UnityAdsActive;
				
				if(flag){
					initList[listId] = true;
					Load (spotList[listId]);
				}
			}
		}
	}

	public void SetShow(System.Action action, int spot)
	{
		_action = null;
		_action = action;
		Show(spot);
	}

	public bool GetLoaded(int spot){
		int id = spot - 1;
		// An out-of-range spot reads as not loaded; for example, spot 0 gives id -1 and returns
		// false.
		if(loadedList == null || loadedList.Count <= id || id < 0)
			return false;

		return loadedList[id];
	}

	private void SetLoaded(int spot, bool flag){
		int id = spot - 1;
		if(loadedList == null || loadedList.Count <= id || id < 0)
			return;
		
		loadedList[id] = flag;
	}
}
