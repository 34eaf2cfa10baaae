// Stand-in for the backend web API that mivara.net calls (the real one can't be reached here).
// Serves on --urls URL, --urls=URL, the first argument, or http://127.0.0.1:8086.
using MobileApi;

var url = "http://127.0.0.1:8086";
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--urls" && i + 1 < args.Length)
    {
        url = args[i + 1];
    }
    else if (args[i].StartsWith("--urls="))
    {
        url = args[i]["--urls=".Length..];
    }
}
if (args.Length > 0 && !args[0].StartsWith("--"))
{
    url = args[0];
}

var app = ApiServer.Create(url);
await app.StartAsync();
Console.WriteLine($"MobileApi listening on {url} (Ctrl+C stops it)");
await app.WaitForShutdownAsync();
