// Stand-in for the game's template server: a local HTTP server that lists the .zip files of a folder as templates
// and serves them. Start: dotnet run --project stubs/TemplateServer -- FOLDER PORT; the game reaches it with http_proxy=http://127.0.0.1:PORT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Answers by path, so a request sent through it as a proxy (absolute URI on the request line) is answered too:
///   /minebuild/templates/index.php      the list {"maps":[{"nombre": NAME, "url": URL}]}, one entry per FOLDER/NAME.zip
///                                       by file name, URL = http://www.templates.example/minebuild/templates/NAME.zip
///   /minebuild/templates/NAME.zip       that file, sent in ten parts 0.1 s apart, as over a phone's network
/// A template is a zip of a saved world's folder with the world's files at the zip's root (position.txt,
/// chunk_X_Y_Z.txt, no folder around them): the game unzips it into templates/NAME/ and moves that folder to
/// maps/WORLDNAME/, so the files land directly in the new world's folder.
/// Every request is answered and the connection closed; anything else is 404.
/// </summary>
public class TemplateServer {
    const string TemplatesPath = "/minebuild/templates/";
    const string TemplatesUrl = "http://www.templates.example" + TemplatesPath;

    readonly string folder;
    readonly TcpListener listener;

    public TemplateServer(string folder, int port) {
        this.folder = folder;
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    /// <summary>The port it listens on (the one given, or the one picked for port 0).</summary>
    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public void Start() {
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    static void Main(string[] args) {
        if (args.Length != 2) {
            Console.WriteLine("usage: dotnet run --project stubs/TemplateServer -- FOLDER PORT");
            return;
        }
        TemplateServer server = new TemplateServer(args[0], int.Parse(args[1]));
        server.Start();
        Console.WriteLine("template server: the .zip files of " + Path.GetFullPath(args[0]) + " on 127.0.0.1:" + server.Port
            + "; start the game with http_proxy=http://127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }

    void Accept() {
        while (true) {
            TcpClient client;
            try {
                client = listener.AcceptTcpClient();
            } catch (Exception) {
                return;
            }
            new Thread(() => Answer(client)) { IsBackground = true }.Start();
        }
    }

    void Answer(TcpClient client) {
        using (client)
        using (NetworkStream stream = client.GetStream()) {
            try {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) {
                }
                string target = requestLine.Length > 1 ? requestLine[1] : "/";
                string path = target.StartsWith("http://") ? new Uri(target).AbsolutePath : target.Split('?')[0];
                string file = path.StartsWith(TemplatesPath) ? Uri.UnescapeDataString(path.Substring(TemplatesPath.Length)) : null;
                Console.WriteLine("template server: " + requestLine[0] + " " + target);

                if (path == TemplatesPath + "index.php") {
                    Send(stream, "200 OK", "application/json", Encoding.UTF8.GetBytes(ListJson()), 1);
                } else if (file != null && file.EndsWith(".zip") && file == Path.GetFileName(file) && File.Exists(Path.Combine(folder, file))) {
                    Send(stream, "200 OK", "application/zip", File.ReadAllBytes(Path.Combine(folder, file)), 10);
                } else {
                    Send(stream, "404 Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"), 1);
                }
            } catch (IOException) {
                // The client went away.
            }
        }
    }

    string ListJson() {
        List<object> maps = new List<object>();
        foreach (string zip in Directory.GetFiles(folder, "*.zip").OrderBy(f => f, StringComparer.Ordinal)) {
            string name = Path.GetFileNameWithoutExtension(zip);
            maps.Add(new Dictionary<string, string> { { "nombre", name }, { "url", TemplatesUrl + Uri.EscapeDataString(name) + ".zip" } });
        }
        return JsonSerializer.Serialize(new Dictionary<string, object> { { "maps", maps } });
    }

    static void Send(Stream stream, string status, string type, byte[] body, int parts) {
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length
            + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        int partSize = (body.Length + parts - 1) / parts;
        for (int sent = 0; sent < body.Length; sent += partSize) {
            if (sent > 0) {
                Thread.Sleep(100);
            }
            stream.Write(body, sent, Math.Min(partSize, body.Length - sent));
            stream.Flush();
        }
    }
}
