// Stand-in for the backend web API that mivara.net calls (the real one can't be reached here).
// Serves on the address given as the first argument, or http://127.0.0.1:8086.
using MobileApi;

var url = args.Length > 0 ? args[0] : "http://127.0.0.1:8086";
var app = ApiServer.Create(url);
await app.StartAsync();
Console.WriteLine($"MobileApi listening on {url} (Ctrl+C stops it)");
await app.WaitForShutdownAsync();
