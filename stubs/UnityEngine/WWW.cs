// Stands in for UnityEngine.WWW and WWWForm: real HTTP through one shared HttpClient (which honours http_proxy).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		internal readonly List<KeyValuePair<string, byte[]>> m_Files = new List<KeyValuePair<string, byte[]>>();

		public WWWForm() { }

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			m_Files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		// multipart/form-data when there is binary data, else application/x-www-form-urlencoded, as Unity sends it.
		internal HttpContent ToContent()
		{
			if (m_Files.Count == 0) return new FormUrlEncodedContent(m_Fields);
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in m_Fields)
				content.Add(new StringContent(field.Value ?? ""), field.Key);
			foreach (KeyValuePair<string, byte[]> file in m_Files)
			{
				ByteArrayContent data = new ByteArrayContent(file.Value ?? new byte[0]);
				data.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
				content.Add(data, file.Key, "file.dat");
			}
			return content;
		}
	}

	// The request starts when the object is made; a coroutine that yields it resumes once it is done.
	public class WWW
	{
		static readonly HttpClient s_Client = new HttpClient();
		static readonly List<Task> s_InFlight = new List<Task>();

		readonly Task m_Task;
		string m_Text = "";
		string m_Error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			m_Task = Task.Run(() => Fetch(url, form));
			lock (s_InFlight) s_InFlight.Add(m_Task);
		}

		// EngineHost.Frame: while requests are in flight a frame lasts up to its delta time of real time.
		internal static void WaitForInFlight(float seconds)
		{
			Task[] tasks;
			lock (s_InFlight)
			{
				s_InFlight.RemoveAll(t => t.IsCompleted);
				tasks = s_InFlight.ToArray();
			}
			if (tasks.Length > 0) Task.WaitAny(tasks, (int)(seconds * 1000f));
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				using (HttpResponseMessage response = form == null ? await s_Client.GetAsync(url) : await s_Client.PostAsync(url, form.ToContent()))
				{
					m_Text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
		}

		public bool isDone { get { return m_Task.IsCompleted; } }

		// The body ("" until done).
		public string text { get { return isDone ? m_Text : ""; } }

		// Null on success, the status or the failure's message otherwise (null until done).
		public string error { get { return isDone ? m_Error : null; } }
	}
}
