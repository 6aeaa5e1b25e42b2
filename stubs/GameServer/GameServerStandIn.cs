// Stand-in for the game's server (networkcheck.php, getgd2.php, postgd.php, getconfig.php): ASP.NET Core's Kestrel on loopback.
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

/// <summary>
/// Requests reach it through a proxy setting, so the request target is an absolute URI;
/// only the file name at the end of its path counts.
/// </summary>
public class GameServerStandIn
{
	/// <summary>Game data posted, by user id.</summary>
	public readonly ConcurrentDictionary<string, string> Data = new ConcurrentDictionary<string, string>();

	/// <summary>What getconfig.php hands out ("skill\tpower"); null for none.</summary>
	public volatile string Configuration;

	/// <summary>When not 0, every request is answered with this HTTP status and no content.</summary>
	public volatile int FailWithStatus;

	public string ProxyUrl { get; private set; }

	public void SetConfiguration(int skill, int power)
	{
		Configuration = skill + "\t" + power;
	}

	/// <summary>Listens on any free port of 127.0.0.1 until the process ends.</summary>
	public void Start()
	{
		// The empty builder registers no logging: the server stays quiet.
		WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
		builder.WebHost.UseKestrelCore().ConfigureKestrel(options => options.Listen(IPAddress.Loopback, 0));
		WebApplication app = builder.Build();
		app.Run(Answer);
		app.StartAsync().GetAwaiter().GetResult();
		ProxyUrl = app.Urls.First();
	}

	async Task Answer(HttpContext context)
	{
		HttpRequest request = context.Request;
		if (FailWithStatus != 0) {
			context.Response.StatusCode = FailWithStatus;
			return;
		}
		string path = request.Path.Value, text, data;
		switch (path.Substring(path.LastIndexOf('/') + 1)) {
		case "networkcheck.php":
			text = "CONNECTION_OK";
			break;
		case "getconfig.php":
			text = Configuration ?? "NO_GAMECONFIGURATION_AVAILABLE";
			break;
		case "getgd2.php":
			// An id with nothing kept gives an empty answer: the game then posts its own save.
			text = Data.TryGetValue(request.Query["id"].ToString(), out data) ? data : "";
			break;
		case "postgd.php": {
				// The game sends a multipart form: its save comes as the binary part "data".
				IFormCollection form = await request.ReadFormAsync();
				using (StreamReader reader = new StreamReader(form.Files["data"].OpenReadStream()))
					Data[form["id"]] = await reader.ReadToEndAsync();
				text = "OK";
				break;
			}
		default:
			context.Response.StatusCode = 404;
			return;
		}
		await context.Response.WriteAsync(text);
	}
}
