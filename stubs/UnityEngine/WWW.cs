// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient. A GET, or a POST of the
// form's fields url-encoded; error holds the failure or the status line, text the body.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW : CustomYieldInstruction
	{
		/// <summary>
		/// Requests give up after 30 seconds, unlike Unity's WWW, which has no timeout.
		/// </summary>
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private volatile bool _isDone;

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			HttpRequestMessage request = form == null
				? new HttpRequestMessage(HttpMethod.Get, url)
				: new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) };
			Send(request);
		}

		private async void Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					text = System.Text.Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
				text = "";
			}
			_isDone = true;
		}

		public string error { get; private set; }
		public string text { get; private set; } = "";
		public override bool keepWaiting { get { return !_isDone; } }

		public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s); }
	}
}
