// Stand-in for the web server WCClient talks to: one request as the client sends it (RequestCommon / HttpHelper):
// the URL's query, the posted form (url-encoded, multipart with the file part "lcFile", or a JSON body) and "_act".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public class Upload
    {
        public string Field;
        public string Name;
        public byte[] Bytes;
    }

    public class Call
    {
        public string Method;
        /// <summary>The path as sent, e.g. "//monitor/clent_sync/c_sync_msgs.ashx".</summary>
        public string Path;
        /// <summary>The path as the route table knows it: lower case, no empty or number segments ("/getclientlanip").</summary>
        public string PathKey;
        /// <summary>host:port the client used; dispatch hands it back as the server to use.</summary>
        public string Host;
        public string Act;
        public readonly Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, JToken> Form = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Upload> Files = new List<Upload>();

        /// <summary>The operator the client says it is (_operatorid), 0 when not sent.</summary>
        public long OperatorId => Long("_operatorid");

        public static Call Read(HttpListenerRequest request)
        {
            var call = new Call { Method = request.HttpMethod, Host = request.Url.Authority };
            string raw = request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            call.Path = q < 0 ? raw : raw.Substring(0, q);
            call.PathKey = KeyOf(call.Path);
            if (q >= 0)
                ParseUrlEncoded(raw.Substring(q + 1), (k, v) => call.Query[k] = v);

            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = request.ContentType ?? "";
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                call.ReadMultipart(body, type);
            else if (body.Length > 0 && (type.IndexOf("json", StringComparison.OrdinalIgnoreCase) >= 0 || body[0] == (byte)'{'))
            {
                if (JToken.Parse(Encoding.UTF8.GetString(body)) is JObject json)
                    foreach (var p in json.Properties())
                        call.Form[p.Name] = p.Value;
            }
            else if (body.Length > 0)
                ParseUrlEncoded(Encoding.UTF8.GetString(body), (k, v) => call.Form[k] = v);

            call.Act = call.Get("_act") ?? call.Get("action", "act", "op", "opt", "method", "dowhat") ?? "";
            return call;
        }

        public static string KeyOf(string path)
        {
            var segs = path.Split('/').Where(s => s.Length > 0 && !Regex.IsMatch(s, @"^\d+(\.\w+)?$"));
            return "/" + string.Join("/", segs).ToLowerInvariant();
        }

        /// <summary>The first non-empty value of these names, from the form first, then the query.</summary>
        public string Get(params string[] names)
        {
            foreach (var n in names)
            {
                if (Form.TryGetValue(n, out var t) && t != null && t.Type != JTokenType.Null && t.ToString() != "")
                    return t.Type == JTokenType.String ? (string)t : t.ToString(Newtonsoft.Json.Formatting.None);
                if (Query.TryGetValue(n, out var s) && !string.IsNullOrEmpty(s))
                    return s;
            }
            return null;
        }

        public long Long(params string[] names)
        {
            long.TryParse(Get(names), out long v);
            return v;
        }

        /// <summary>The posted fields the client meant as data (not _operatorid, _sid, _act).</summary>
        public IEnumerable<KeyValuePair<string, JToken>> DataFields()
        {
            return Form.Where(f => !f.Key.StartsWith("_") && f.Value != null && f.Value.ToString() != "");
        }

        private static void ParseUrlEncoded(string text, Action<string, string> add)
        {
            foreach (var pair in text.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string k = HttpUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string v = eq < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(eq + 1));
                add(k, v);
            }
        }

        private void ReadMultipart(byte[] body, string contentType)
        {
            var m = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (!m.Success)
                return;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                int start = pos + boundary.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                    break;
                start += 2; // CRLF after the boundary
                int next = IndexOf(body, boundary, start);
                if (next < 0)
                    break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0 || headEnd > next)
                    break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int dataStart = headEnd + 4;
                int dataLen = Math.Max(0, next - 2 - dataStart); // CRLF before the next boundary
                var name = Regex.Match(head, "name=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                var file = Regex.Match(head, "filename=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (file.Success)
                {
                    var bytes = new byte[dataLen];
                    Buffer.BlockCopy(body, dataStart, bytes, 0, dataLen);
                    Files.Add(new Upload { Field = name.Groups[1].Value, Name = System.IO.Path.GetFileName(file.Groups[1].Value), Bytes = bytes });
                }
                else if (name.Success)
                {
                    Form[name.Groups[1].Value] = Encoding.UTF8.GetString(body, dataStart, dataLen);
                }
                pos = next;
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
