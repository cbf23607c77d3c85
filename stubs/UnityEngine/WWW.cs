// Stand-in for Unity's WWW/WWWForm: real HTTP through System.Net.Http, finished requests seen by coroutines.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        // The fields in the order they were added (host/tests).
        public IReadOnlyList<KeyValuePair<string, string>> fields => list;

        public void AddField(string fieldName, string value) { list.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    // GET, or a form-urlencoded POST when a form is given. Runs on the thread pool; the loop polls isDone.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        string body = "";
        string failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            _ = Run(form);
        }

        public string url { get; }
        public bool isDone => done;
        public string text => done ? body : "";
        // null on success; the exception message or the HTTP status otherwise.
        public string error => done ? failure : null;
        public override bool keepWaiting => !done;

        async Task Run(WWWForm form)
        {
            try
            {
                using HttpResponseMessage response = form == null
                    ? await client.GetAsync(url, cancel.Token)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token);
                body = await response.Content.ReadAsStringAsync(cancel.Token);
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        public void Dispose() { cancel.Cancel(); }
    }
}
