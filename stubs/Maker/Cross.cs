// Stand-ins for the maker's own Android library (Cross, Cross.Android, Cross.Android.Analytics,
// CrossField.Basic): the back button, the native quit dialog, the device's storage and id,
// billing, Twitter, LINE and analytics. Nothing leaves this machine; what they are given is kept
// for the host to read.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Cross.Android {

	// Calls Execute when the device's back key is pressed.
	public abstract class AndroidBackButton : MonoBehaviour {
		protected virtual void Update() {
			if (Input.GetKeyDown(KeyCode.Escape))
				Execute();
		}

		protected abstract void Execute();
	}

	// A tap asks the native quit dialog; the stand-in dialog answers yes and sends Positive.
	public class AndroidButtonDialogQuit : MonoBehaviour {
		protected virtual void OnClick() {
			Debug.Log("Quit dialog: yes");
			gameObject.SendMessage("Positive");
		}
	}

	public static class UserData {
		private static string root = Environment.GetEnvironmentVariable("DEVICE_STORAGE");

		// The device's external storage root: env DEVICE_STORAGE, else a folder under temp.
		public static string ExternalStorageDirectory {
			get { return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "device-storage") : root; }
			set { root = value; }
		}

		// Made once and kept under the storage root.
		public static string DeviceId {
			get {
				string path = Path.Combine(ExternalStorageDirectory, ".device_id");
				if (!File.Exists(path)) {
					Directory.CreateDirectory(ExternalStorageDirectory);
					File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(path).Trim();
			}
		}
	}

	// One member for each dog sold for money.
	public enum BillingProductId { cat6, cat7 }

	// Billing stand-in: no store is here, so every purchase answers unpaid and grants nothing.
	// What was asked is kept for the host to read.
	public class BillingControllerCustom : MonoBehaviour {
		public static readonly List<BillingProductId> asked = new List<BillingProductId>();
		public BillingProductId BillingProductId;

		// A tap on the button starts the purchase.
		void OnClick() {
			OnClickExecuteOnCode();
		}

		public void OnClickExecuteOnCode() {
			asked.Add(BillingProductId);
			Debug.Log("Billing " + BillingProductId + ": not paid");
		}
	}

	public static class TwitterManager {
		public static bool IsExistApplication;
		public static readonly List<string> posts = new List<string>();

		// Keeps the text and answers the object: the post succeeded.
		public static void Tweet(string text, GameObject gameObject, string method) {
			posts.Add(text);
			gameObject.SendMessage(method);
		}
	}

	public static class LineManager {
		public static bool IsExistApplication;
		public static readonly List<string> posts = new List<string>();

		public static void SendMessage(string text, GameObject gameObject, string method) {
			posts.Add(text);
			gameObject.SendMessage(method);
		}
	}
}

namespace Cross.Android.Analytics {

	public static class AnalyticsManager {
		public static readonly List<string> sent = new List<string>();

		public static void SendEvent(string category, string action, string label) {
			sent.Add(category + "/" + action + "/" + label);
			Debug.Log("Analytics event " + category + "/" + action + "/" + label);
		}

		public static void SendScreenView(string screen) {
			sent.Add(screen);
			Debug.Log("Analytics screen " + screen);
		}
	}
}

namespace CrossField.Basic {

	public static class TextureExtensions {
		// A failed download gives an 8x8 picture.
		public static bool isBogus(this Texture2D texture) {
			return texture == null || texture.width == 8 && texture.height == 8;
		}
	}
}
