/*
 * Tests the User Content import menu end to end. A small HTTP server thread serves files from the
 * tests' data folder on a free loopback port; Import types a URL, presses Import and runs frames
 * until a log line starts with "Job: ". One test checks that a served zip is unpacked under
 * persistentDataPath, shown as the imported model and flown upward. The other checks that a file
 * URL, a 404 and a file that is not a zip leave the level, the model list and the data folder
 * unchanged.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ImportTests
{
    // serves tests/data on 127.0.0.1 until disposed
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string url;

        public Server()
        {
            // Port 0 lets the system pick a free port; the probe stops at once so that
            // HttpListener can take that port for its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // GetContext blocks until a request arrives; once Dispose closes the
                        // listener the call fails, which ends the loop and the thread.
                        HttpListenerContext c = listener.GetContext();
                        // The path without its leading slash names a file in tests/data, so
                        // "/ImpHeli.zip" serves tests/data/ImpHeli.zip.
                        string f = Game.Data(c.Request.Url.AbsolutePath.TrimStart('/'));
                        if (File.Exists(f))
                            c.Response.OutputStream.Write(File.ReadAllBytes(f));
                        else
                            c.Response.StatusCode = 404;
                        c.Response.Close();
                    }
                }
                catch (Exception) { }  // closed
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();
    }

    // types the URL into ImportMenu, presses Import and runs until its Job has answered
    static void Import(string url)
    {
        // The log is cleared first so that the wait below can only find this import's Job line.
        lock (Debug.lines) Debug.lines.Clear();
        Game.Do("type " + url);
        Game.Do("click Import");
        Game.RunUntil(() => { lock (Debug.lines) return Debug.lines.Exists(l => l.StartsWith("Job: ")); });
    }

    static bool ToImportMenu()
    {
        if (!Game.ToMainMenu())
            return false;
        Game.Do("click User Content");
        return EngineHost.loadedLevel == 6;
    }

    [Fact]
    public void AModelZipServedOnTheLoopbackIsUnpackedListedInTheShopAndFlown()
    {
        Assert.True(ToImportMenu());
        using (var server = new Server())
            Import(server.url + "ImpHeli.zip");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 3 && Game.Screen().Contains("Imported model")));
        Context ctx = Context.getContext();
        GameItem gi = ctx.getModelGameItem(ctx.curModel);
        Assert.Equal("ImpHeli", gi.title);
        Assert.Equal(1f, gi.importedContent);
        // Game.Start makes a fresh data folder for each test, so this folder can only come from
        // this import.
        Assert.True(File.Exists(Application.persistentDataPath + "/ImpHeli/params.txt"));

        Game.Do("click Home");
        Assert.Contains("Model: ImpHeli", Game.Screen());
        Game.Do("click Start");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 2 && ctx.model != null));
        Assert.Equal(ModelControl.MODELTYPE_HELI, ctx.model.GetComponent<ModelControl>().modelType);
        float ground = ctx.model.transform.position.y;
        for (int i = 0; i < 240; i++)
        {
            ctx.ctl.setAxis(3, 1);
            EngineHost.Frame();
        }
        Assert.True(ctx.model.transform.position.y > ground + 3, "height " + ctx.model.transform.position.y);
    }

    [Fact]
    public void AnImportThatIsNotHttpOrFailsOrIsNoZipAddsNothing()
    {
        Assert.True(ToImportMenu());
        Context ctx = Context.getContext();
        int models = ctx.modelItems.Length;
        Game.Do("type file://" + Game.Data("ImpHeli.zip"));
        Game.Do("click Import");
        Game.Do("frames 30");
        using (var server = new Server())
        {
            Import(server.url + "missing.zip");
            Import(server.url + "heli.ac");
        }
        Assert.Equal(6, EngineHost.loadedLevel);
        Assert.Equal(models, ctx.modelItems.Length);
        // Empty because the data folder is fresh: none of the three imports unpacked anything.
        Assert.Empty(Directory.GetDirectories(Application.persistentDataPath));
    }
}
