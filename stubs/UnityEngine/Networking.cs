// Stand-in for Unity's WWW and WWWForm: real HTTP through System.Net.Http; a WWW can be yielded in a coroutine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		StringBuilder mData = new StringBuilder();
		public void AddField(string fieldName, string value)
		{
			if (mData.Length > 0) mData.Append('&');
			mData.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(mData.ToString()); } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static HttpClient sClient = new HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = System.Net.DecompressionMethods.None });
		volatile bool mDone;
		string mError;
		byte[] mBytes = new byte[0];
		Dictionary<string, string> mHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { Task.Run(() => Send(url, postData, headers)); }
		/// <summary>
		/// The version argument is ignored and nothing is cached, so each call starts a fresh
		/// request, unlike Unity, which keeps downloads in a cache keyed by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		async Task Send(string pUrl, byte[] pPost, Dictionary<string, string> pHeaders)
		{
			try
			{
				HttpRequestMessage r = new HttpRequestMessage(pPost == null ? HttpMethod.Get : HttpMethod.Post, pUrl);
				if (pPost != null)
				{
					r.Content = new ByteArrayContent(pPost);
					r.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (pHeaders != null)
					foreach (KeyValuePair<string, string> h in pHeaders)
						if (!r.Headers.TryAddWithoutValidation(h.Key, h.Value) && r.Content != null) { r.Content.Headers.Remove(h.Key); r.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
				using (HttpResponseMessage lResponse = await sClient.SendAsync(r))
				{
					byte[] lBytes = await lResponse.Content.ReadAsByteArrayAsync();
					Dictionary<string, string> lHeaders = new Dictionary<string, string>();
					lHeaders["STATUS"] = "HTTP/" + lResponse.Version + " " + (int)lResponse.StatusCode + " " + lResponse.ReasonPhrase;
					foreach (var h in lResponse.Headers.Concat(lResponse.Content.Headers)) lHeaders[h.Key.ToUpperInvariant()] = h.Value.Last();
					mHeaders = lHeaders;
					mBytes = lBytes;
					if (!lResponse.IsSuccessStatusCode) mError = (int)lResponse.StatusCode + " " + lResponse.ReasonPhrase;
				}
			}
			catch (Exception e) { mError = e.InnerException != null ? e.InnerException.Message : e.Message; }
			mDone = true;
		}

		public override bool keepWaiting { get { return !mDone; } }
		public bool isDone { get { return mDone; } }
		public string error { get { return mDone ? mError : null; } }
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
		public string text { get { return mDone ? Encoding.UTF8.GetString(mBytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return mDone ? mHeaders : new Dictionary<string, string>(); } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		/// <summary>
		/// This stub always gives null, unlike Unity, which loads an asset bundle from the
		/// downloaded bytes.
		/// </summary>
		public AssetBundle assetBundle { get { return null; } }
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	// The game imports this namespace but uses nothing from it.
	internal static class NamespaceMarker { }
}
