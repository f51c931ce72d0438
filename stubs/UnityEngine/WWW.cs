// Stand-in for Unity's WWW and WWWForm: the host engine is not on this machine; only what the game
// calls. Requests are real HTTP, but only to this machine: the hosts the game names are mapped to
// local servers by WWW.HostMap, and any other address is refused.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		/// <summary>Host name -> local base address (e.g. "api.matchday.example" ->
		/// "http://127.0.0.1:5080"); starts with env UNITY_HOST_MAP ("host=base;host2=base2").</summary>
		public static Dictionary<string, string> HostMap = ReadHostMap(Environment.GetEnvironmentVariable("UNITY_HOST_MAP"));

		static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseProxy = false, ConnectCallback = ConnectLoopback });
		/// <summary>
		/// Counts requests in flight. Start raises it just before handing the request to the thread
		/// pool, and the finally block in Send lowers it once the answer or failure is stored.
		/// Unity's WWW has no such counter.
		/// </summary>
		internal static int s_pending;

		volatile bool m_done;
		string m_error;
		byte[] m_bytes;

		/// <summary>GET.</summary>
		public WWW(string url)
		{
			Start(url, null);
		}

		/// <summary>POST of the form's fields (application/x-www-form-urlencoded).</summary>
		public WWW(string url, WWWForm form)
		{
			Start(url, form.data);
		}

		public bool isDone
		{
			get { return m_done; }
		}

		/// <summary>Null on success; the status ("404 Not Found") or the failure otherwise.</summary>
		public string error
		{
			get { return m_done ? m_error : null; }
		}

		public string text
		{
			get { return m_done && m_bytes != null ? Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF') : ""; }
		}

		internal byte[] bytes
		{
			get { return m_done ? m_bytes ?? new byte[0] : new byte[0]; }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_done && m_bytes != null && m_bytes.Length > 0)
				tex.LoadImage(m_bytes);
		}

		static Dictionary<string, string> ReadHostMap(string setting)
		{
			Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (string.IsNullOrEmpty(setting))
				return map;
			foreach (string pair in setting.Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
			}
			return map;
		}

		void Start(string url, byte[] post)
		{
			Uri uri;
			string target = null;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				string mapped;
				if (HostMap.TryGetValue(uri.Host, out mapped))
					target = mapped.TrimEnd('/') + uri.PathAndQuery;
				else if (uri.IsLoopback)
					target = url;
			}
			if (target == null)
			{
				m_error = "Cannot resolve destination host";
				m_done = true;
				return;
			}
			Interlocked.Increment(ref s_pending);
			Task.Run(() => Send(target, post));
		}

		async Task Send(string url, byte[] post)
		{
			try
			{
				HttpResponseMessage response;
				if (post == null)
					response = await s_client.GetAsync(url);
				else
				{
					ByteArrayContent content = new ByteArrayContent(post);
					content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					response = await s_client.PostAsync(url, content);
				}
				using (response)
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (HttpRequestException)
			{
				m_error = "Cannot connect to destination host";
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			finally
			{
				m_done = true;
				Interlocked.Decrement(ref s_pending);
			}
		}

		// Connects only to loopback addresses, whatever the name resolves to.
		static async ValueTask<System.IO.Stream> ConnectLoopback(SocketsHttpConnectionContext context, CancellationToken token)
		{
			IPAddress literal;
			IPAddress[] addresses = IPAddress.TryParse(context.DnsEndPoint.Host, out literal) ? new[] { literal } : await Dns.GetHostAddressesAsync(context.DnsEndPoint.Host, token);
			Exception last = new HttpRequestException("Only addresses of this machine may be contacted: " + context.DnsEndPoint.Host);
			foreach (IPAddress address in addresses)
			{
				if (!IPAddress.IsLoopback(address))
					continue;
				Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
				try
				{
					await socket.ConnectAsync(new IPEndPoint(address, context.DnsEndPoint.Port), token);
					return new NetworkStream(socket, true);
				}
				catch (Exception e)
				{
					socket.Dispose();
					last = e;
				}
			}
			throw last;
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		// The urlencoded body.
		internal byte[] data
		{
			get
			{
				StringBuilder body = new StringBuilder();
				foreach (KeyValuePair<string, string> field in m_fields)
				{
					if (body.Length > 0)
						body.Append('&');
					body.Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}
	}
}
