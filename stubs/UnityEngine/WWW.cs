// Stand-in for the engine's WWW and WWWForm: a real HTTP request (a form POST when a form is given),
// done when the reply is in; `yield return www` waits for it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

public class WWWForm {
	internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
	public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	public void AddField(string fieldName, int value) => AddField(fieldName, value.ToString());
}

public class WWW : IDisposable {
	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
	readonly Task task;
	public string text { get; private set; } = "";
	public string error { get; private set; }
	public bool isDone => task.IsCompleted;

	public WWW(string url) : this(url, null) {}
	public WWW(string url, WWWForm form) {
		task = Task.Run(async () => {
			try {
				HttpResponseMessage reply = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await reply.Content.ReadAsStringAsync();
				if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
			} catch (Exception ex) { error = ex.Message; }
		});
	}
	public void Dispose() {}
}
}
