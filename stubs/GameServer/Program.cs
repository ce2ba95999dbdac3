// Stands in for the game's HTTP server (GAME_SERVER): answers the paths HttpNetWork posts, from per-player records in memory.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using Newtonsoft.Json;

public class GameServer
{
	HttpListener listener;
	readonly Handlers handlers;
	public int Port { get; private set; }
	public string BaseUrl => "http://127.0.0.1:" + Port + "/Archery/";
	public Handlers State => handlers;

	GameServer(string resources) { handlers = new Handlers(new Tables(resources)); }

	public static GameServer Start(int port, string resources = null)
	{
		var s = new GameServer(resources ?? Tables.FindResources());
		if (port == 0)
		{
			var t = new TcpListener(IPAddress.Loopback, 0);
			t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
		}
		s.Port = port;
		s.handlers.BaseUrl = s.BaseUrl;
		s.listener = new HttpListener();
		s.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		s.listener.Start();
		Task.Run(s.Loop);
		return s;
	}

	public void Stop() { try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { } }

	async Task Loop()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
			_ = Task.Run(() => Serve(ctx));
		}
	}

	void Serve(HttpListenerContext ctx)
	{
		try
		{
			string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			var q = HttpUtility.ParseQueryString(body);
			var form = new Dictionary<string, string>();
			foreach (string k in q.AllKeys) if (k != null) form[k] = q.GetValues(k)[^1];
			object reply = handlers.Handle(ctx.Request.Url.AbsolutePath, form);
			byte[] bytes = Encoding.UTF8.GetBytes(reply == null ? "not found" : JsonConvert.SerializeObject(reply));
			ctx.Response.StatusCode = reply == null ? 404 : 200;
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}
		catch (Exception e) { Console.Error.WriteLine(e); ctx.Response.StatusCode = 500; }
		ctx.Response.Close();
	}

	public static void Main(string[] args)
	{
		int port = args.Length > 0 && int.TryParse(args[0], out int p) ? p : 8090;
		int r = Array.IndexOf(args, "--resources");
		var s = Start(port, r >= 0 && r + 1 < args.Length ? args[r + 1] : null);
		// Operator settings: --notice TEXT, --stop, --version X.Y.Z, and --mail TEXT (each a mail to every player) with --mail-coin N / --mail-cash N.
		for (int i = 1; i < args.Length; i++)
		{
			string v = i + 1 < args.Length ? args[i + 1] : "";
			if (args[i] == "--notice") s.State.Notice = v;
			else if (args[i] == "--stop") s.State.StopServer = true;
			else if (args[i] == "--version") s.State.NewerVersion = v.Split('.').Select(int.Parse).ToArray();
			else if (args[i] == "--mail") s.State.News.Add(new Mail { Title = v, Content = v });
			else if (args[i] == "--mail-coin" || args[i] == "--mail-cash") s.State.News[^1].Rewards.Add((args[i] == "--mail-coin" ? Handlers.Coin : Handlers.Cash, int.Parse(v)));
		}
		Console.WriteLine("game server on " + s.BaseUrl);
		Thread.Sleep(Timeout.Infinite);
	}
}
