// Stand-in for UnityEngine.WWW and WWWForm: real HTTP(S) and file:// requests run in the background from the constructor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IEngineWait
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data = new byte[0];
		string err;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		long received, total;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		WWW(string url, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			this.url = url;
			Task.Run(() => Fetch(postData, requestHeaders));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> requestHeaders)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
					throw new Exception("Malformed URL: " + url);
				if (uri.IsFile)
				{
					if (!File.Exists(uri.LocalPath))
						throw new Exception("Couldn't open file " + uri.LocalPath);
					data = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (requestHeaders != null)
				{
					foreach (KeyValuePair<string, string> h in requestHeaders)
					{
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				{
					Dictionary<string, string> h = new Dictionary<string, string>();
					h["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> kv in response.Headers)
						h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> kv in response.Content.Headers)
						h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					headers = h;
					total = response.Content.Headers.ContentLength ?? 0;
					MemoryStream body = new MemoryStream();
					using (Stream s = await response.Content.ReadAsStreamAsync(cancel.Token))
					{
						byte[] buffer = new byte[16384];
						int n;
						while ((n = await s.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
						{
							body.Write(buffer, 0, n);
							Interlocked.Add(ref received, n);
						}
					}
					data = body.ToArray();
					if (!response.IsSuccessStatusCode)
						err = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) when (cancel.IsCancellationRequested)
			{
				err = "Aborted";
			}
			catch (Exception e)
			{
				err = e.Message;
			}
			finally
			{
				done = true;
			}
		}

		public string url { get; private set; }

		public bool isDone { get { return done; } }

		bool IEngineWait.IsDone { get { return done; } }

		public float progress
		{
			get
			{
				if (done)
					return 1f;
				long t = Interlocked.Read(ref total);
				return t > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref received) / t) : 0f;
			}
		}

		public string error { get { return done ? err : null; } }

		public byte[] bytes { get { return done ? data : new byte[0]; } }

		public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				if (!done)
					return "";
				Encoding encoding = Encoding.UTF8;
				string type;
				if (headers.TryGetValue("CONTENT-TYPE", out type))
				{
					int at = type.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
					if (at >= 0)
					{
						try
						{
							encoding = Encoding.GetEncoding(type.Substring(at + 8).Split(';')[0].Trim().Trim('"'));
						}
						catch (ArgumentException)
						{
						}
					}
				}
				int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return encoding.GetString(data, bom, data.Length - bom);
			}
		}

		// A blank texture of the downloaded image's size (PNG or JPEG); 8x8 when the data is not an image, as Unity's "?" texture.
		public Texture2D texture
		{
			get
			{
				int w, h;
				ImageSize(bytes, out w, out h);
				return new Texture2D(w, h);
			}
		}

		/// <summary>
		/// Only resizes the texture to the image's size (by Resize, else by settable width and
		/// height) and leaves its pixels as they were, unlike Unity, which decodes the PNG or JPEG
		/// into the texture's pixels.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex)
		{
			int w, h;
			ImageSize(bytes, out w, out h);
			SetSize(tex, w, h);
		}

		public void Dispose()
		{
			if (!done)
				cancel.Cancel();
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		}

		static void ImageSize(byte[] b, out int w, out int h)
		{
			w = h = 8;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' && b[12] == 'I' && b[13] == 'H' && b[14] == 'D' && b[15] == 'R')
			{
				w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
				h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
				return;
			}
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
				return;
			int i = 2;
			while (i + 9 < b.Length)
			{
				if (b[i] != 0xFF)
				{
					i++;
					continue;
				}
				byte marker = b[i + 1];
				if (marker == 0xFF)
				{
					i++;
					continue;
				}
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
				{
					i += 2;
					continue;
				}
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = b[i + 5] << 8 | b[i + 6];
					w = b[i + 7] << 8 | b[i + 8];
					return;
				}
				i += 2 + (b[i + 2] << 8 | b[i + 3]);
			}
		}

		// Gives the texture the image's size through what Texture2D offers: Resize(w, h), else settable width and height.
		static void SetSize(Texture2D tex, int w, int h)
		{
			const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			MethodInfo resize = tex.GetType().GetMethod("Resize", all, null, new[] { typeof(int), typeof(int) }, null);
			if (resize != null)
			{
				resize.Invoke(tex, new object[] { w, h });
				return;
			}
			PropertyInfo pw = tex.GetType().GetProperty("width", all), ph = tex.GetType().GetProperty("height", all);
			if (pw != null && ph != null && pw.GetSetMethod(true) != null && ph.GetSetMethod(true) != null)
			{
				pw.SetValue(tex, w);
				ph.SetValue(tex, h);
			}
		}
	}

	public sealed class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0)
				fields.Append('&');
			fields.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}
	}
}
