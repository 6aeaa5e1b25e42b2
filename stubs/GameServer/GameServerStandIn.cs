// Stand-in for the game's server (networkcheck.php, getgd2.php, postgd.php, getconfig.php): a small HTTP/1.1 server on loopback.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Requests reach it through a proxy setting, so the request target is usually an absolute URI;
/// only the file name at the end of its path counts. One request per connection.
/// </summary>
public class GameServerStandIn
{
	public const string NoConfiguration = "NO_GAMECONFIGURATION_AVAILABLE";

	/// <summary>Game data posted, by user id.</summary>
	public readonly ConcurrentDictionary<string, string> Data = new ConcurrentDictionary<string, string>();

	/// <summary>What getconfig.php hands out ("skill\tpower"); null for none.</summary>
	public volatile string Configuration;

	/// <summary>When not 0, every request is answered with this HTTP status and no content.</summary>
	public volatile int FailWithStatus;

	TcpListener listener;
	Thread thread;

	public int Port { get; private set; }

	public string ProxyUrl
	{
		get { return "http://127.0.0.1:" + Port; }
	}

	public void SetConfiguration(int skill, int power)
	{
		Configuration = skill + "\t" + power;
	}

	/// <summary>Port 0 takes any free port. Returns the port listened on.</summary>
	public int Start(int port = 0)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		thread = new Thread(AcceptLoop);
		thread.IsBackground = true;
		thread.Start();
		return Port;
	}

	public void Stop()
	{
		if (listener == null)
			return;
		listener.Stop();
		thread.Join();
		listener = null;
	}

	void AcceptLoop()
	{
		while (true) {
			TcpClient client;
			try {
				client = listener.AcceptTcpClient();
			} catch (SocketException) {
				return;
			} catch (ObjectDisposedException) {
				return;
			}
			ThreadPool.QueueUserWorkItem(_ => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client) {
			try {
				NetworkStream stream = client.GetStream();
				string method, target;
				Dictionary<string, string> headers;
				byte[] body;
				if (!ReadRequest(stream, out method, out target, out headers, out body))
					return;
				int status;
				string text = Answer(method, target, headers, body, out status);
				WriteResponse(stream, status, text);
			} catch (IOException) {
			}
		}
	}

	string Answer(string method, string target, Dictionary<string, string> headers, byte[] body, out int status)
	{
		status = 200;
		if (FailWithStatus != 0) {
			status = FailWithStatus;
			return "";
		}
		string path = target, query = "";
		int q = target.IndexOf('?');
		if (q >= 0) {
			path = target.Substring(0, q);
			query = target.Substring(q + 1);
		}
		string file = path.Substring(path.LastIndexOf('/') + 1);

		switch (file) {
		case "networkcheck.php":
			return "CONNECTION_OK";
		case "getconfig.php":
			return Configuration ?? NoConfiguration;
		case "getgd2.php": {
				string id, data;
				if (!ParseUrlEncoded(query).TryGetValue("id", out id)) {
					status = 400;
					return "";
				}
				// An id with nothing kept gives an empty answer: the game then posts its own save.
				return Data.TryGetValue(id, out data) ? data : "";
			}
		case "postgd.php": {
				if (method != "POST") {
					status = 405;
					return "";
				}
				Dictionary<string, string> form = ParseForm(headers, body);
				string id, data;
				if (!form.TryGetValue("id", out id) || !form.TryGetValue("data", out data)) {
					status = 400;
					return "";
				}
				Data[id] = data;
				return "OK";
			}
		default:
			status = 404;
			return "";
		}
	}

	static bool ReadRequest(Stream stream, out string method, out string target, out Dictionary<string, string> headers, out byte[] body)
	{
		method = target = null;
		body = null;
		headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		string requestLine = ReadLine(stream);
		if (string.IsNullOrEmpty(requestLine))
			return false;
		string[] parts = requestLine.Split(' ');
		if (parts.Length < 2)
			return false;
		method = parts[0];
		target = parts[1];
		string line;
		while (!string.IsNullOrEmpty(line = ReadLine(stream))) {
			int colon = line.IndexOf(':');
			if (colon > 0)
				headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
		}

		string value;
		if (headers.TryGetValue("Transfer-Encoding", out value) && value.ToLowerInvariant().Contains("chunked")) {
			MemoryStream all = new MemoryStream();
			while (true) {
				string size = ReadLine(stream).Split(';')[0].Trim();
				int n = Convert.ToInt32(size, 16);
				if (n == 0)
					break;
				byte[] chunk = ReadExactly(stream, n);
				all.Write(chunk, 0, n);
				ReadLine(stream);
			}
			while (!string.IsNullOrEmpty(ReadLine(stream))) {
			}
			body = all.ToArray();
		} else if (headers.TryGetValue("Content-Length", out value)) {
			body = ReadExactly(stream, int.Parse(value));
		} else {
			body = new byte[0];
		}
		return true;
	}

	static string ReadLine(Stream stream)
	{
		StringBuilder sb = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) != -1) {
			if (b == '\n')
				break;
			if (b != '\r')
				sb.Append((char)b);
		}
		return sb.ToString();
	}

	static byte[] ReadExactly(Stream stream, int count)
	{
		byte[] buffer = new byte[count];
		int read = 0;
		while (read < count) {
			int n = stream.Read(buffer, read, count - read);
			if (n <= 0)
				throw new IOException("connection closed early");
			read += n;
		}
		return buffer;
	}

	static void WriteResponse(Stream stream, int status, string text)
	{
		byte[] content = Encoding.UTF8.GetBytes(text);
		string head = "HTTP/1.1 " + status + " " + Reason(status) + "\r\n"
			+ "Content-Type: text/plain; charset=utf-8\r\n"
			+ "Content-Length: " + content.Length + "\r\n"
			+ "Connection: close\r\n\r\n";
		byte[] headBytes = Encoding.ASCII.GetBytes(head);
		stream.Write(headBytes, 0, headBytes.Length);
		stream.Write(content, 0, content.Length);
		stream.Flush();
	}

	static string Reason(int status)
	{
		switch (status) {
		case 200: return "OK";
		case 400: return "Bad Request";
		case 404: return "Not Found";
		case 405: return "Method Not Allowed";
		case 500: return "Internal Server Error";
		case 503: return "Service Unavailable";
		default: return "Error";
		}
	}

	static Dictionary<string, string> ParseUrlEncoded(string text)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in text.Split('&')) {
			if (pair.Length == 0)
				continue;
			int eq = pair.IndexOf('=');
			string name = eq >= 0 ? pair.Substring(0, eq) : pair;
			string value = eq >= 0 ? pair.Substring(eq + 1) : "";
			fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
		}
		return fields;
	}

	/// <summary>multipart/form-data or application/x-www-form-urlencoded; values read as UTF-8 text.</summary>
	static Dictionary<string, string> ParseForm(Dictionary<string, string> headers, byte[] body)
	{
		string contentType;
		headers.TryGetValue("Content-Type", out contentType);
		contentType = contentType ?? "";
		if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			return ParseUrlEncoded(Encoding.UTF8.GetString(body));

		Dictionary<string, string> fields = new Dictionary<string, string>();
		string boundary = null;
		foreach (string param in contentType.Split(';')) {
			string p = param.Trim();
			if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
				boundary = p.Substring("boundary=".Length).Trim('"');
		}
		if (boundary == null)
			return fields;

		// Latin-1 maps each byte to one char, so part offsets stay byte offsets.
		Encoding latin1 = Encoding.Latin1;
		string all = latin1.GetString(body);
		string delimiter = "--" + boundary;
		int pos = all.IndexOf(delimiter, StringComparison.Ordinal);
		while (pos >= 0) {
			pos += delimiter.Length;
			if (string.CompareOrdinal(all, pos, "--", 0, 2) == 0)
				break;
			int next = all.IndexOf("\r\n" + delimiter, pos, StringComparison.Ordinal);
			if (next < 0)
				break;
			string part = all.Substring(pos, next - pos);
			int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			if (split >= 0) {
				string partHeaders = part.Substring(0, split);
				string name = PartName(partHeaders);
				if (name != null)
					fields[name] = Encoding.UTF8.GetString(latin1.GetBytes(part.Substring(split + 4)));
			}
			pos = next + 2;
		}
		return fields;
	}

	static string PartName(string partHeaders)
	{
		foreach (string line in partHeaders.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
			if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
				continue;
			foreach (string param in line.Split(';')) {
				string p = param.Trim();
				if (p.StartsWith("name=", StringComparison.OrdinalIgnoreCase))
					return p.Substring(5).Trim('"');
			}
		}
		return null;
	}
}
