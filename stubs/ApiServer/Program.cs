// Stand-in for the app's backend web API (see Api.cs), started on its own:
// dotnet run --project stubs/ApiServer --urls http://127.0.0.1:5080
using AlnoVik.ApiServer;

ApiServerHost.Build(args, ServerState.Load(), true).Run();
