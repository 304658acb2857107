using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>
/// Starts the back-end stand-in (stubs/Bend) in this process, on a free loopback port, with its
/// own copy of the data, so a test's writes do not reach another test.
/// </summary>
public static class BendServer
{
    public static string Start(string dataPath = null)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var args = new List<string> { "--urls", $"http://127.0.0.1:{port}" };
        if (dataPath is not null)
        {
            args.AddRange(new[] { "--data", dataPath });
        }
        var entryPoint = Assembly.Load("Bend").EntryPoint;
        new Thread(() => entryPoint.Invoke(null, new object[] { args.ToArray() })) { IsBackground = true }.Start();

        var baseAddress = $"http://127.0.0.1:{port}/";
        using var http = new HttpClient();
        for (var tries = 0; ; tries++)
        {
            try
            {
                if (http.GetAsync(baseAddress + "health").Result.IsSuccessStatusCode)
                {
                    return baseAddress;
                }
            }
            catch (AggregateException) when (tries < 100)
            {
            }
            Thread.Sleep(100);
        }
    }
}
