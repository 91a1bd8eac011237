// Stand-in for the game's server: users, takeover codes, history and install rewards, kept in
// memory. Form-encoded POSTs in, JSON out, one log line a request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Server {

	public class GameServer {
		public class Request {
			public string Path;
			public Dictionary<string, string> Form;
		}

		private class ChangeCode {
			public string DeviceId;
			public DateTime Expires;
		}

		private readonly HttpListener listener = new HttpListener();
		private readonly TimeSpan codeLifetime;
		private readonly Random random = new Random();
		private readonly object sync = new object();
		private readonly Dictionary<string, Dictionary<string, string>> users = new Dictionary<string, Dictionary<string, string>>();
		private readonly Dictionary<string, ChangeCode> codes = new Dictionary<string, ChangeCode>();
		private readonly HashSet<string> rewards = new HashSet<string>();
		private int lastUserId;

		// Every request received, for the host to read.
		public readonly List<Request> Received = new List<Request>();

		public GameServer(string prefix, TimeSpan codeLifetime) {
			listener.Prefixes.Add(prefix);
			this.codeLifetime = codeLifetime;
		}

		public void Start() {
			listener.Start();
			Task.Run(Serve);
		}

		public void Stop() {
			listener.Close();
		}

		private async Task Serve() {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				}
				catch (Exception) {
					return;
				}
				Answer(context);
			}
		}

		private void Answer(HttpListenerContext context) {
			string path = context.Request.Url.AbsolutePath;
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				string[] kv = pair.Split('=', 2);
				form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
			}
			int status = 200;
			object answer;
			lock (sync) {
				Received.Add(new Request { Path = path, Form = form });
				answer = Route(path, form, ref status);
			}
			Console.WriteLine(context.Request.HttpMethod + " " + path + " " + status);
			byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private object Route(string path, Dictionary<string, string> form, ref int status) {
			string device = Field(form, "device_id");
			Dictionary<string, string> user;
			users.TryGetValue(device, out user);
			if (path.EndsWith("/rest/user/updateUserStatus")) {
				if (user == null) {
					user = new Dictionary<string, string>();
					user["user_id"] = (++lastUserId).ToString(CultureInfo.InvariantCulture);
					user["resisteredId"] = NineDigits();
					users[device] = user;
				}
				foreach (KeyValuePair<string, string> kv in form)
					user[kv.Key] = kv.Value;
				return new Dictionary<string, object> { { "user_id", int.Parse(user["user_id"]) }, { "resisteredId", user["resisteredId"] }, { "eof", true } };
			}
			if (path.EndsWith("/rest/user/loadUserStatusJewel12d")) {
				if (user == null)
					return Error(ref status, 404, "unknown device");
				return user;
			}
			if (path.EndsWith("/rest/device/loadChangeCode")) {
				if (user == null)
					return Error(ref status, 404, "unknown device");
				string code = NineDigits();
				DateTime expires = DateTime.Now + codeLifetime;
				codes[code] = new ChangeCode { DeviceId = device, Expires = expires };
				return new Dictionary<string, object> { { "newDeviceChangeCode", code }, { "expirationDatetime", expires.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) }, { "eof", true } };
			}
			if (path.EndsWith("/rest/device/executeDeviceChange"))
				return ExecuteDeviceChange(device, Field(form, "change_code"), Field(form, "invitation_code"));
			if (path.EndsWith("/RewardService/rest/user/submit_reward")) {
				if (!rewards.Add(device + "|" + Field(form, "package_name")))
					return Error(ref status, 409, "already rewarded");
				return new Dictionary<string, object> { { "eof", true } };
			}
			if (path.Contains("/rest/history/") || path.Contains("/rest/facebook/"))
				return new Dictionary<string, object> { { "eof", true } };
			return Error(ref status, 404, "no such path");
		}

		// errorCode 1: unknown code or wrong invitation code; 2: expired.
		private object ExecuteDeviceChange(string device, string changeCode, string invitationCode) {
			ChangeCode code;
			int error = 0;
			Dictionary<string, string> user = null;
			if (!codes.TryGetValue(changeCode, out code) || !users.TryGetValue(code.DeviceId, out user) || user["resisteredId"] != invitationCode)
				error = 1;
			else if (DateTime.Now >= code.Expires)
				error = 2;
			if (error == 0) {
				codes.Remove(changeCode);
				users.Remove(code.DeviceId);
				user["device_id"] = device;
				users[device] = user;
			}
			return new Dictionary<string, object> { { "isComplete", error == 0 }, { "errorCode", error }, { "eof", true } };
		}

		private static object Error(ref int status, int code, string message) {
			status = code;
			return new Dictionary<string, object> { { "error", message } };
		}

		private static string Field(Dictionary<string, string> form, string key) {
			string value;
			return form.TryGetValue(key, out value) ? value : string.Empty;
		}

		private string NineDigits() {
			return random.Next(100000000, 1000000000).ToString(CultureInfo.InvariantCulture);
		}
	}
}
