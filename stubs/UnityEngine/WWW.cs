// Stand-in of the Unity engine (WWW, WWWForm): real HTTP through HttpClient (GET, form POST); the
// answer is taken in by the frame loop (EngineHost), as Unity finishes a request between frames.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient();
		internal static readonly List<WWW> pending = new List<WWW>();

		readonly Task<(string text, string error)> request;
		bool done;
		string textValue = "", errorValue;

		public WWW(string url) : this(() => client.GetAsync(url)) { }
		public WWW(string url, WWWForm form) : this(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields))) { }
		WWW(Func<Task<HttpResponseMessage>> send) {
			request = Read(send);
			pending.Add(this);
		}

		static async Task<(string, string)> Read(Func<Task<HttpResponseMessage>> send) {
			try {
				using (HttpResponseMessage r = await send().ConfigureAwait(false)) {
					string body = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
					return (body, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
				}
			} catch (Exception e) {
				return ("", (e.InnerException ?? e).Message);
			}
		}

		// called once a frame: requests that finished become done
		internal static void Observe() {
			foreach (WWW w in pending.ToArray())
				if (w.request.IsCompleted) {
					(w.textValue, w.errorValue) = w.request.Result;
					w.done = true;
					pending.Remove(w);
				}
		}

		// blocks until a pending request finishes, or the time is up
		internal static void WaitForAny(float seconds) {
			if (pending.Count == 0) return;
			Task[] tasks = new Task[pending.Count];
			for (int i = 0; i < tasks.Length; i++) tasks[i] = pending[i].request;
			Task.WaitAny(tasks, TimeSpan.FromSeconds(seconds));
		}

		public bool isDone { get { return done; } }
		public string text { get { return textValue; } }
		public string error { get { return errorValue; } }
		public override bool keepWaiting { get { return !done; } }
		public void Dispose() { pending.Remove(this); }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
