/*
 * Keeps the last awoken instance statically; Load switches scenes by name.
 */
using UnityEngine;

public class SceneManager2 : MonoBehaviour {
	public static SceneManager2 instance;

	void Awake() {
		instance = this;
	}

	public void Load(string scene) {
		Application.LoadLevel(scene);
	}
}
