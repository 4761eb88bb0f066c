// Stand-in for the game's HTTP server: answers each eGameProtocol path on 127.0.0.1 with the
// JSON the packet classes read. Start it with the port as its argument:
//   dotnet run --project stubs/GameServer -- 5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class GameServer
{
    // The paths of eGameProtocol; "api/account/create" also makes a new account_id.
    static readonly HashSet<string> paths = new HashSet<string>
    {
        "api/account/create", "api/character_data/create",
        "game/stage_data/create", "game/material_data/create",
        "game/account/update", "game/character_data/update",
        "game/stage_data/update", "game/material_data/update",
    };

    static int accounts;

    public static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: GameServer <port>");
            return 2;
        }
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("GameServer listening on http://127.0.0.1:" + port);
        while (listener.IsListening)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
        return 0;
    }

    static void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.Trim('/');
        string form;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            form = reader.ReadToEnd();
        string json;
        if (path == "api/account/create")
            json = "{\"code\":200,\"account_id\":\"" + Interlocked.Increment(ref accounts) + "\"}";
        else if (paths.Contains(path))
            json = "{\"code\":200}";
        else
            json = "{\"code\":9999}"; // eProtocolErrorCode.NotFindProtocal
        Console.WriteLine(path + " " + WebUtility.UrlDecode(form) + " -> " + json);
        byte[] body = Encoding.UTF8.GetBytes(json);
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
