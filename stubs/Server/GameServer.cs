// Stand-in for the game's PvP/backend HTTP server and its push-registration server (a game's servers are not rebuilt): one HttpListener on 127.0.0.1 that answers POSTs of the form field "data" — on PvPPath in the protocol's encoding (PvPProtocol, PvPService), on PushPath as the plain JSON of a device registration, which it records. The tests start and stop it in-process (the start does not).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class GameServer
{
    public const int DefaultPort = 8787;
    public const string PvPPath = "/v1/private/pvp";
    public const string PushPath = "/push/register";

    private static readonly object s_Lock = new object();
    private static HttpListener s_Listener;
    private static Thread s_Thread;
    private static PvPService s_PvP;
    private static readonly List<Hashtable> s_Push = new List<Hashtable>();

    // How far the server's clock runs ahead of this machine's: a test may move it; Stop sets it back.
    public static TimeSpan ClockOffset;

    // Listens on http://127.0.0.1:port/ with nothing stored yet.
    public static void Start(int port)
    {
        lock (s_Lock)
        {
            if (s_Listener != null)
                throw new InvalidOperationException("the server is already running");
            s_PvP = new PvPService();
            s_Push.Clear();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            s_Listener = listener;
            s_Thread = new Thread(() => Serve(listener));
            s_Thread.IsBackground = true;
            s_Thread.Name = "GameServer";
            s_Thread.Start();
        }
    }

    public static void Stop()
    {
        HttpListener listener;
        Thread thread;
        lock (s_Lock)
        {
            listener = s_Listener;
            thread = s_Thread;
            s_Listener = null;
            s_Thread = null;
            ClockOffset = TimeSpan.Zero;
        }
        if (listener == null)
            return;
        listener.Close();
        thread.Join();
    }

    // The device registrations received (app_id, mac_id, token, game, tags, time), the latest per device and app.
    public static Hashtable[] PushRegistrations
    {
        get
        {
            lock (s_Push)
            {
                return s_Push.ToArray();
            }
        }
    }

    private static void Serve(HttpListener listener)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.WriteLine("GameServer: " + e);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        if (request.HttpMethod != "POST" || (path != PvPPath && path != PushPath))
        {
            Reply(context, 404, string.Empty);
            return;
        }
        string body;
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();
        string data = FormField(body, "data");
        if (data == null)
        {
            Reply(context, 400, string.Empty);
            return;
        }

        if (path == PushPath)
        {
            Hashtable registration = MiniJSON.jsonDecode(data) as Hashtable;
            if (registration == null || registration["token"] == null || registration["mac_id"] == null)
            {
                Reply(context, 400, string.Empty);
                return;
            }
            Hashtable answer = new Hashtable();
            answer["rc"] = "1";
            answer["registered"] = Register(registration);
            Reply(context, 200, MiniJSON.jsonEncode(answer));
            return;
        }

        Hashtable req = PvPProtocol.Decode(data);
        Hashtable reply = null;
        if (req != null)
        {
            lock (s_PvP)
                reply = s_PvP.Handle(req);
        }
        if (reply == null)
        {
            Reply(context, 400, string.Empty);
            return;
        }
        Reply(context, 200, PvPProtocol.Encode(reply));
    }

    // Keeps the registration, replacing the device's earlier one for the same app; returns how many devices
    // the app has registered.
    private static int Register(Hashtable registration)
    {
        lock (s_Push)
        {
            string app = Convert.ToString(registration["app_id"]);
            string mac = Convert.ToString(registration["mac_id"]);
            s_Push.RemoveAll(r => Convert.ToString(r["app_id"]) == app && Convert.ToString(r["mac_id"]) == mac);
            s_Push.Add(registration);
            return s_Push.FindAll(r => Convert.ToString(r["app_id"]) == app).Count;
        }
    }

    // The value of one field of an application/x-www-form-urlencoded body, or null when absent.
    private static string FormField(string body, string name)
    {
        foreach (string pair in body.Split('&'))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            if (key == name)
                return eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return null;
    }

    private static void Reply(HttpListenerContext context, int status, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
