// Starts the tour webservice stand-in alone: dotnet run --project stubs/TourService [port], 8000 by default.
using TourService;

int port = args.Length > 0 ? int.Parse(args[0]) : 8000;
var server = new TourServer(Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")), port);
server.Start();
Console.WriteLine($"Tour-Webservice (Stand-in) auf http://127.0.0.1:{port}/api/");
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
stop.Wait();
server.Stop();
