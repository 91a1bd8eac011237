// Stand-ins for the social SDKs: the share sheet (SocialConnector) and Facebook sign-in, scores,
// friends and pictures (FB, FBResult, FacebookManager, FBResultCustom). No one is signed in
// unless the host says so; friends are the ones the host registered, each with a blank picture.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class SocialConnector {
	public static readonly List<string> shared = new List<string>();

	public static void Share(string text, string url, string textureUrl) {
		shared.Add(text + "|" + url + "|" + textureUrl);
		Debug.Log("Share " + textureUrl);
	}
}

public static class FB {
	public static string UserId = string.Empty;
	public static bool IsLoggedIn;
}

public class FBResult {
	public Texture2D Texture;
	public string Text;
}

public static class FacebookManager {
	public enum Fields { me, score }

	public enum PictureType { normal }

	public static readonly List<FacebookResult.Entry> friends = new List<FacebookResult.Entry>();
	public static readonly List<string> pictureRequests = new List<string>();
	public static int postedScore = -1;

	public static void PostScore(int score, Action<FBResult> callback) {
		postedScore = score;
		if (callback != null)
			callback(new FBResult { Text = "true" });
	}

	public static void GetPicture(string id, PictureType type, Action<string, FBResult> callback) {
		pictureRequests.Add(id);
		callback(id, new FBResult { Texture = new Texture2D(100, 100) });
	}

	public static void GetPicture(PictureType type, Action<string, FBResult> callback, params string[] ids) {
		foreach (string id in ids)
			GetPicture(id, type, callback);
	}

	public static void GetFriends(int limit, Action<FBResult> callback, Fields field) {
		List<FacebookResult.Entry> list = friends.GetRange(0, Math.Min(limit, friends.Count));
		callback(new FBResult { Text = JsonConvert.SerializeObject(new FacebookResult { data = list.ToArray() }) });
	}
}

public class FacebookResult {
	public class User {
		public string id;
	}

	public class Entry {
		public User user;
		public string first_name;
		public int score;
	}

	public Entry[] data;
}

public static class FBResultCustom {
	public static FacebookResult Deserialize(FBResult result) {
		return string.IsNullOrEmpty(result.Text) ? null : JsonConvert.DeserializeObject<FacebookResult>(result.Text);
	}
}

namespace Facebook {
	// The namespace is imported by the game; nothing in it is called.
	internal static class Marker {
	}
}

namespace Facebook.MiniJSON {
	internal static class Marker {
	}
}
