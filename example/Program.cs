// The engine's part of the start: builds the first scene as the engine would load it, runs
// frames until the title scene is loaded, and prints what came up.
using System;
using UnityEngine;

public static class Program {
	public static int Main() {
		FirstScene();
		for (int frame = 0; frame < 60 && Application.loadedLevelName != "Title"; frame++)
			Engine.Frame();

		Console.WriteLine("device id: " + Global.deviceId);
		Console.WriteLine("language: " + (MainManager.Japanese() ? "Japanese" : "English"));
		Console.WriteLine("scene: " + Application.loadedLevelName);
		return Application.loadedLevelName == "Title" ? 0 : 1;
	}

	// The first scene: the object kept across scenes, and the one that starts the title.
	public static GameObject FirstScene() {
		GameObject main = new GameObject("Main");
		main.SetActive(false);
		main.AddComponent<SaveData>();
		MainManager manager = main.AddComponent<MainManager>();
		main.AddComponent<SceneManager2>();
		main.AddComponent<PlayButton>();
		manager.bgm = main.AddComponent<AudioSource>();
		foreach (MainManager.SoundType type in Enum.GetValues(typeof(MainManager.SoundType)))
			manager.se.Add(main.AddComponent<AudioSource>());
		manager.catAtlasList = main.AddComponent<CatAtlasList>();
		manager.facebookInviteManager = main.AddComponent<FacebookInviteManager>();
		GameObject heart = new GameObject("HeartInviteWindow");
		heart.transform.parent = main.transform;
		manager.facebookInviteManager.heartInviteWindow = heart.AddComponent<MessageWindow>();
		main.SetActive(true);
		new GameObject("Start").AddComponent<StartManager>();
		return main;
	}
}
