// Stand-in for Unity's WWW and WWWForm (engine not available here): real HTTP through HttpClient. Yielding a WWW
// in a coroutine waits (in real time) for the reply, so a request takes one frame of simulated time.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWWForm {
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		/// <summary>
		/// The encoding argument is dropped and the value goes out as UTF-8, whereas Unity encodes
		/// the field with the given encoding.
		/// </summary>
		public void AddField(string fieldName, string value, Encoding e) => AddField(fieldName, value);

		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

		public Dictionary<string, string> headers =>
			new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

		public byte[] data {
			get {
				var sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_fields) {
					if (sb.Length > 0) {
						sb.Append('&');
					}
					sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
		readonly Task m_task;
		readonly int m_frame;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) {
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {
		}

		public WWW(string url, byte[] postData) : this(url, postData, null) {
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			m_frame = Time.frameCount;
			m_task = Task.Run(() => Send(url, postData, headers));
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers) {
			try {
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				string contentType = "application/x-www-form-urlencoded";
				if (postData != null) {
					request.Content = new ByteArrayContent(postData);
				}
				if (headers != null) {
					foreach (KeyValuePair<string, string> h in headers) {
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) {
							contentType = h.Value;
						} else {
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				if (request.Content != null) {
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false)) {
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
						["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase
					};
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) {
						result[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) {
						result[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					m_headers = result;
					m_bytes = body;
					if (!response.IsSuccessStatusCode) {
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				m_error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host: " + e.Message;
			}
		}

		public string url { get; }

		public bool isDone => m_task.IsCompleted;

		/// <summary>
		/// Jumps straight from 0 to 1 when the task finishes, whereas Unity reports intermediate
		/// download progress.
		/// </summary>
		public float progress => isDone ? 1f : 0f;

		public float uploadProgress => isDone ? 1f : 0f;

		public string error => isDone ? m_error : null;

		public byte[] bytes => isDone ? m_bytes : new byte[0];

		public string text => isDone ? Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF') : "";

		public Dictionary<string, string> responseHeaders => isDone ? m_headers : new Dictionary<string, string>();

		public override bool keepWaiting {
			get {
				if (Time.frameCount == m_frame) {
					return true;
				}
				if (!m_task.IsCompleted) {
					m_task.Wait(s_client.Timeout + TimeSpan.FromSeconds(5));
				}
				return !m_task.IsCompleted;
			}
		}

		/// <summary>
		/// Does nothing, so the request keeps running, whereas Unity's Dispose aborts the request
		/// and frees its resources.
		/// </summary>
		public void Dispose() {
		}
	}
}
