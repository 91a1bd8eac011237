// Builds the first scene as the start does, on a fresh storage root (a fresh device),
// and runs the game-server stand-in for tests that post.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cross.Android;
using ObveZa.MonoBehaviour.WWW.Json;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestScene {
	public static string NewDevice() {
		string root = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
		UserData.ExternalStorageDirectory = root;
		return root;
	}

	// A fresh device (or the given storage root) with the title scene loaded.
	public static GameObject Start(string root = null) {
		Engine.Reset();
		if (root == null)
			NewDevice();
		else
			UserData.ExternalStorageDirectory = root;
		GameObject main = Program.FirstScene();
		Engine.Frames(3);
		return main;
	}

	// The text's language and the buttons' (Japanese or English).
	public static void Language(bool japanese, bool buttonJapanese) {
		PlayerPrefs.SetInt(MainManager.settingLanguageKey, japanese ? MainManager.languageJapanese : MainManager.languageEnglish);
		PlayerPrefs.SetInt(MainManager.settingButtonLanguageKey, buttonJapanese ? MainManager.languageJapanese : MainManager.languageEnglish);
	}

	public static bool On(Component c) {
		return c.gameObject.activeSelf;
	}

	// An object holding T, its fields set while inactive as a scene would, then woken.
	public static T Add<T>(Action<T> set = null, GameObject parent = null) where T : Component {
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent.transform;
		T c = go.AddComponent<T>();
		if (set != null)
			set(c);
		go.SetActive(true);
		return c;
	}

	// The server stand-in on a free port, with every request URL pointed at it.
	public static GameServer Server(double codeLifetime = 3600) {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string prefix = "http://127.0.0.1:" + port + "/";
		GameServer server = new GameServer(prefix, TimeSpan.FromSeconds(codeLifetime));
		server.Start();
		JsonManager.ServerUrl = prefix;
		return server;
	}

	// Runs frames until the condition holds (network answers come on a later frame).
	public static void Until(Func<bool> done, int milliseconds = 5000) {
		Stopwatch watch = Stopwatch.StartNew();
		while (!done()) {
			Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
			Engine.Frame();
			Thread.Sleep(1);
		}
	}
}
