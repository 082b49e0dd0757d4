// Stand-in for the release server the version check asks: an HTTP server on this machine that serves the files of
// a local folder by name. Redirect has requests under an address go to it instead.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public static class ReleaseServer
{
    private static HttpListener listener;

    private static string root;

    private static string address;

    /// <summary>
    /// The folder whose files are served; the server starts on the first call.
    /// </summary>
    public static void Serve(string folder)
    {
        root = folder;
        if (listener != null)
        {
            return;
        }
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        address = $"http://127.0.0.1:{port}/";
        listener = new HttpListener();
        listener.Prefixes.Add(address);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                var file = Path.Combine(root, Path.GetFileName(context.Request.Url.AbsolutePath));
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                if (File.Exists(file))
                {
                    var body = File.ReadAllBytes(file);
                    await context.Response.OutputStream.WriteAsync(body);
                }
                context.Response.Close();
            }
        });
    }

    /// <summary>
    /// Requests to addresses under the prefix go to this server.
    /// </summary>
    public static void Redirect(string prefix) => WebRequest.RegisterPrefix(prefix, new Creator());

    private sealed class Creator : IWebRequestCreate
    {
        public WebRequest Create(Uri uri) => WebRequest.Create(address + uri.AbsolutePath.TrimStart('/'));
    }
}
