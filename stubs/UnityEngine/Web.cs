// Stand-in for UnityEngine.WWW and WWWForm (Unity 4 engine): real HTTP through HttpClient, done at once; not the real engine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string _fieldName, string _value) { m_fields.Add(new KeyValuePair<string, string>(_fieldName, _value)); }
		public void AddField(string _fieldName, int _value) { AddField(_fieldName, _value.ToString()); }

		// application/x-www-form-urlencoded body.
		internal HttpContent Content() { return new FormUrlEncodedContent(m_fields); }
	}

	// The request runs in the constructor, so isDone is already true (a coroutine yielding it goes on at once).
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public readonly string url;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public WWW(string _url, WWWForm _form)
		{
			url = _url;
			bytes = new byte[0];
			try
			{
				using (HttpResponseMessage response = _form == null ? s_client.GetAsync(_url).GetAwaiter().GetResult() : s_client.PostAsync(_url, _form.Content()).GetAwaiter().GetResult())
				{
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public void Dispose() { }
	}
}
