using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace TelneRix.Tests
{
    /// <summary>
    /// Starts the API replacement (stubs/MobileApi) once, on a free loopback port, before any test
    /// runs, and points mivara.net's MobileClient at it through MIVARA_API_URL.
    /// </summary>
    public static class TestApi
    {
        public static string Url { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Url = $"http://127.0.0.1:{port}/";
            Environment.SetEnvironmentVariable("MIVARA_API_URL", Url);
            MobileApi.ApiServer.Create(Url.TrimEnd('/')).StartAsync().GetAwaiter().GetResult();
        }
    }
}
