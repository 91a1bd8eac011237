/*
 * Switches between scene root objects kept under this manager, with a loading overlay in between.
 * SceneChange records the target scene and starts a fade-out. FinishFadeOut, when called, swaps to
 * the matching object and starts the fade-in, and FinishFadeIn hides the overlay. On Start, every
 * scene object is parented here and deactivated, and then the develop setting picks the first
 * scene.
 */
using UnityEngine;

public class SceneManager : MonoBehaviour {

	/// <summary>
	/// Used whenever the chosen start scene is None.
	/// </summary>
	public const Scene INIT_SCENE = Scene.Title;

	[System.Serializable]
	public class Develop
	{
		public bool isDevelop;
		public Scene scene;
		public Develop(bool isDevelop, Scene scene)
		{
			this.isDevelop = isDevelop;
			this.scene = scene;
		}
	}

	[System.Serializable]
	public class SceneObject
	{
		public Scene scene;
		public GameObject gameObject;
		public SceneObject(GameObject gameObject, Scene scene)
		{
			this.gameObject = gameObject;
			this.scene = scene;
		}
		
		public GameObject IsChange(Scene scene)
		{
			if(this.scene != scene)
				return null;
			return gameObject;
		}
	}
	
	[System.Serializable]
	public enum Scene
	{
		None = 0,
		Main,
		Title,
		Game,
		Ranking,
	}

	public Develop develop;
	public SceneObject[] sceneObject;
	public Scene scene;
	public LoadManager load;
	GameObject current;
	
	void Awake () {
		Global.scene = gameObject.GetComponent<SceneManager>();
	}

	// Use this for initialization
	void Start () {
		InitSceneObject();
	}

	void InitSceneObject()
	{
		if(sceneObject == null)
			return;
		for(int id = 0; id < sceneObject.Length; id++){
			if(sceneObject[id] != null) {
				sceneObject[id].gameObject.transform.parent = transform;
				sceneObject[id].gameObject.SetActive(false);
			}
		}
		// With isDevelop false the serialized scene is used, and with true develop.scene is used;
		// if develop is null, no scene is started.
		if(develop != null && !develop.isDevelop) {
			if(scene == Scene.None) {
				scene = INIT_SCENE;
			}
			SceneChange(scene);
		}
		else if(develop != null && develop.isDevelop) {
			if(develop.scene == Scene.None)
				develop.scene = INIT_SCENE;
			SceneChange(develop.scene);
		}
	}

	public void SceneChange(Scene scene)
	{
		if(load == null)
			return;
		load.gameObject.SetActive(true);
		load.StartFadeOut();
		// The scene is only recorded here; the object swap waits for SetScene, which runs after
		// the fade-out.
		this.scene = scene;
	}

	void SetScene()
	{
		if(sceneObject == null)
			return;
		for(int id = 0; id < sceneObject.Length; id++){
			if(sceneObject[id] != null){
				GameObject obj = sceneObject[id].IsChange(scene);
				if(obj != null){
					ChangeSceneObject(obj);
					scene = sceneObject[id].scene;
					return;
				}
			}
		}
	}

	void ChangeSceneObject(GameObject gameObject)
	{
		if(current != null) {
			current.transform.parent = transform;
			// The old scene object is shrunk, deactivated and returned under this manager, while
			// the new one is detached to the root at full scale.
			current.transform.localScale = Vector3.one*0.0001f;
			current.SetActive(false);
		}
		gameObject.transform.parent = null;
		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive(true);
		current = gameObject;
	}

	public void FinishFadeIn()
	{
		load.gameObject.SetActive(false);
	}

	public void FinishFadeOut()
	{
		SetScene();
		load.StartFadeIn();
	}
}
