// Stand-in for the maker's JSON-over-HTTP client (ObveZa.MonoBehaviour.WWW.Json): posts the
// key/value pairs as a form and reads the answer with Newtonsoft.Json. Answers come back on a
// later engine frame, as they would from the engine's web request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace ObveZa.MonoBehaviour.WWW.Json {

	public static class JsonManager {
		private static string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

		// Replaces the scheme, host and port of every request URL; unset, URLs go out as written.
		public static string ServerUrl {
			get { return server; }
			set { server = value; }
		}

		public static JsonOperation Create(string url, params string[] keyValues) {
			return new JsonOperation(url, null, null, null, keyValues);
		}

		public static JsonOperation Create(string url, Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally, params string[] keyValues) {
			return new JsonOperation(url, success, failure, @finally, keyValues);
		}

		internal static string Rewrite(string url) {
			if (string.IsNullOrEmpty(server))
				return url;
			return new Uri(server).GetLeftPart(UriPartial.Authority) + new Uri(url).PathAndQuery;
		}
	}

	public class JsonOperation {
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private readonly string url;
		private readonly Action<JsonOperation> success, failure, @finally;
		private readonly string[] keyValues;

		private string text;

		internal JsonOperation(string url, Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally, string[] keyValues) {
			this.url = url;
			this.success = success;
			this.failure = failure;
			this.@finally = @finally;
			this.keyValues = keyValues;
		}

		// Posts the pairs; success on a 2xx answer, failure on any other or none, then finally.
		public void Start() {
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
				form.Add(new KeyValuePair<string, string>(keyValues[i], keyValues[i + 1] ?? string.Empty));
			string target = JsonManager.Rewrite(url);
			Task<bool> request = Post(target, form);
			Engine.pending.Add(() => {
				if (!request.IsCompleted)
					return false;
				Debug.Log("POST " + target + " -> " + (request.Result ? "ok" : "failed"));
				Action<JsonOperation> then = request.Result ? success : failure;
				if (then != null)
					then(this);
				if (@finally != null)
					@finally(this);
				return true;
			});
		}

		private async Task<bool> Post(string target, List<KeyValuePair<string, string>> form) {
			try {
				HttpResponseMessage answer = await client.PostAsync(target, new FormUrlEncodedContent(form));
				text = await answer.Content.ReadAsStringAsync();
				return answer.IsSuccessStatusCode;
			}
			catch (Exception e) {
				text = e.Message;
				return false;
			}
		}

		// The answer as T, or null when it does not parse.
		public T GetJson<T>() where T : class {
			try {
				return JsonConvert.DeserializeObject<T>(text);
			}
			catch (JsonException) {
				return null;
			}
		}
	}
}

namespace ObveZa.MonoBehaviour.Easing {

	// The namespace is imported by the game; nothing in it is called.
	internal static class Marker {
	}
}
