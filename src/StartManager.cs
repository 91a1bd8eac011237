/*
 * Loads "Title" through SceneManager2 once, on the second Update call.
 */
using UnityEngine;

public class StartManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	int frame = 0;
	void Update() {
		frame++;
		if(frame == 2)
			SceneManager2.instance.Load("Title");
	}
}
