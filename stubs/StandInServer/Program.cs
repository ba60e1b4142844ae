// Runs the stand-in server (Server.cs) until killed: dotnet run --project stubs/StandInServer -- <port> [dataDir]
int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
string dataDir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
using var server = new StandInServer.Server(port, dataDir);
Console.WriteLine("Stand-in server on http://localhost:" + port + "/, data in " + dataDir);
Thread.Sleep(Timeout.Infinite);
