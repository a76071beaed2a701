// Stands in for the game's servers: starts the HTTP game API (and, through OnStart, the socket.io
// and match-server parts) on 127.0.0.1.
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using StandIn;

public partial class StandInServer
{
	WebApplication mApp;

	public int HttpPort { get; private set; }
	// The match part sets this in OnStart once its listener runs (pMatchPort 0 = a free port).
	public int MatchPort { get; set; }
	public string TablesDir { get; private set; }
	public Accounts Accounts { get; private set; }

	// Hook for the socket.io and match-server parts (another file of this partial class): called
	// once, after the WebApplication is built and before it starts, to map endpoints (e.g.
	// app.UseWebSockets(); app.Map("/socket.io", ...)) and start the match listener on MatchPort.
	partial void OnStart(WebApplication pApp);
	partial void OnStop();

	/// pAccounts: the accounts of a server stopped before (a restart keeps them).
	public static StandInServer Start(int pHttpPort, int pMatchPort, string pTablesDir, Accounts pAccounts = null)
	{
		StandInServer lServer = new StandInServer { MatchPort = pMatchPort, TablesDir = pTablesDir, Accounts = pAccounts ?? new Accounts() };
		WebApplicationBuilder lBuilder = WebApplication.CreateSlimBuilder();
		lBuilder.Logging.ClearProviders();
		lBuilder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, pHttpPort));
		lServer.mApp = lBuilder.Build();
		lServer.OnStart(lServer.mApp);
		lServer.MapHttp(lServer.mApp);
		lServer.mApp.StartAsync().GetAwaiter().GetResult();
		string lAddress = lServer.mApp.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
		lServer.HttpPort = new System.Uri(lAddress).Port;
		return lServer;
	}

	public void Stop()
	{
		OnStop();
		mApp.StopAsync(new System.Threading.CancellationToken(true)).GetAwaiter().GetResult();
		mApp.DisposeAsync().AsTask().GetAwaiter().GetResult();
	}
}
