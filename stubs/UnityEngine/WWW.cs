// Stand-in for the Unity engine: WWW does real HTTP with HttpClient in the background, and reads file addresses; WWWForm builds its body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<WWW> inFlight = new List<WWW>();

		readonly Task task;
		volatile bool done;
		byte[] data;

		public string url { get; }
		public string error { get; private set; }

		public WWW(string url) : this(url, (byte[])null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request;
			// a file address is read from the disk, as Unity's WWW does
			if (url.StartsWith("file://"))
			{
				string path = new Uri(url).LocalPath;
				error = File.Exists(path) ? null : "file not found";
				data = error == null ? File.ReadAllBytes(path) : new byte[0];
				done = true;
				return;
			}
			// the studio's site is the game server on this machine (ROADSMASH_SERVER), as a hosts entry would make it
			string server = Environment.GetEnvironmentVariable("ROADSMASH_SERVER");
			if (url.StartsWith("http://studio.example/") && !string.IsNullOrEmpty(server)) url = server.TrimEnd('/') + url.Substring("http://studio.example".Length);
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			}
			catch (Exception e)
			{
				error = e.Message;
				data = new byte[0];
				done = true;
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			foreach (var h in headers ?? new Dictionary<string, string>())
			{
				if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
				{
					request.Content.Headers.Remove("Content-Type");
					request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
			lock (inFlight) inFlight.Add(this);
			task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (var response = await client.SendAsync(request).ConfigureAwait(false))
				{
					data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
				data = new byte[0];
			}
			done = true;
			lock (inFlight) inFlight.Remove(this);
		}

		public bool isDone => done;
		public byte[] bytes => done ? data : new byte[0];
		public string text => done && data != null ? Encoding.UTF8.GetString(data) : "";

		public void Dispose()
		{
		}

		internal static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");

		// the driver lets each frame start only when requests sent so far have their answers, so runs are repeatable
		internal static void WaitForRequests()
		{
			Task[] tasks;
			lock (inFlight) tasks = inFlight.Select(w => w.task).Where(t => t != null).ToArray();
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(35));
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();
		readonly string boundary = "----RoadSmash" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			{ "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"" }
		};

		public byte[] data
		{
			get
			{
				if (files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
				var body = new MemoryStream();
				void Write(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
				foreach (var f in fields) Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in files)
				{
					Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType + "\r\n\r\n");
					body.Write(f.data, 0, f.data.Length);
					Write("\r\n");
				}
				Write("--" + boundary + "--\r\n");
				return body.ToArray();
			}
		}
	}
}
