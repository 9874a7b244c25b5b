// The shop, purchases and ads, through PurchaseMenu, Context and AddManager as the player joins them.
// The content server stand-in (stubs/content_server.py) is started by the tests that need it on the port that
// http_proxy names for the whole run; without it every web read is refused and the game runs on its local content.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GoogleMobileAds.Api;
using Prime31;
using UnityEngine;
using Xunit;

public sealed class ContentServer : IDisposable
{
    static int port;
    readonly Process process;

    // before the engine's first web read: its HttpClient takes the proxy from http_proxy once
    [ModuleInitializer]
    internal static void UseProxy()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        // the tests' own servers on the loopback are reached directly
        Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
    }

    public ContentServer()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Simulator.sln")))
            dir = Path.GetDirectoryName(dir);
        process = Process.Start(new ProcessStartInfo("python3", "stubs/content_server.py " + port) { WorkingDirectory = dir, RedirectStandardError = true });
        process.BeginErrorReadLine();   // its request log
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); return; }
            catch (SocketException) { Thread.Sleep(50); }
        }
    }

    public void Dispose()
    {
        process.Kill(true);
        process.WaitForExit();
    }
}

public class ShopTests
{
    static Context ctx => Context.getContext();
    static GameItem Shown => PurchaseMenu.gItems[PurchaseMenu.curInd];

    static void ToShop(string button)
    {
        GoogleIABManager.Reset();
        Assert.True(Game.ToMainMenu());
        Game.Do("click " + button);
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 3 && Game.Screen().Contains("Next")));
        Game.shell.Frames(2);
    }

    static void Show(string title)
    {
        for (int i = 0; i < 12 && Shown.title != title; i++)
            Game.Do("click Next");
        Assert.Equal(title, Shown.title);
    }

    [Fact]
    public void TheShopListsTheStoreItemsBesideTheLocalOnesEachInItsCategory()
    {
        using var server = new ContentServer();
        ToShop("Model:");
        Game.Do("click Planes");
        Show("Trainer 40");
        string screen = Game.Screen();
        Assert.Contains("A high-wing trainer that forgives mistakes.", screen);
        Assert.Contains("Status: In Store $1.99", screen);
        Assert.Contains("button [buyButton] Purchase", screen);
        Assert.Contains("Any purchase stops adds for all stock models!", screen);
        Game.shell.Frames(2);
        Assert.NotNull(Shown.texture);
        Assert.Same(Shown.texture, GameObject.Find("Cube").GetComponent<Renderer>().material.mainTexture);

        Game.Do("click Helis/Quads");
        Show("Scout");
        Game.Do("click Planes");
        Show("Trainer");
        Assert.DoesNotContain("Any purchase stops adds", Game.Screen());
        Game.Do("click Select");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
        Assert.Contains("Model: Trainer", Game.Screen());
    }

    [Fact]
    public void BuyingAStoreItemOrAPackIsCancelledByTheStoreAndUnlocksNothing()
    {
        using var server = new ContentServer();
        ToShop("Model:");
        GoogleIAB.purchaseRequests.Clear();
        Show("Trainer 40");
        Game.Do("click Purchase");
        Assert.Equal(new[] { "plane.trainer40" }, GoogleIAB.purchaseRequests);
        Assert.Equal(0f, Shown.state);
        Assert.Equal(0f, Shown.orderState);
        Assert.Equal(0f, PlayerPrefs.GetFloat("plane.trainer40"));
        Assert.Contains("Status: In Store $1.99", Game.Screen());

        Game.Do("click All Planes");
        Assert.Equal(ctx.getPackOfferID()[1], GoogleIAB.purchaseRequests[1]);
        Assert.True(ctx.getPackOffer()[1]);     // the cancelled order leaves the offer open
        Assert.Contains("button [Pack1] All Planes", Game.Screen());
        Assert.Equal(0f, Shown.state);
    }

    static void Seconds(float s) => EngineHost.Frames((int)(s * 60));

    static void Fly()
    {
        Game.Do("click Start");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 2 && Game.Screen().Contains("Reset")));
        Game.Do("click Home");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
    }

    [Fact]
    public void AdsFollowTheirRotationPlayCountAndUseTimeAndStopAfterAPaidPurchase()
    {
        using var server = new ContentServer();
        GoogleIABManager.Reset();
        Game.Start();
        PlayerPrefs.SetFloat("totalUseTime", 700);   // past the options' first period (600 s): one ad in 3 flights
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
        AddManager ads = ctx.addMan;
        Assert.Equal(60f, ads.bannerRotTime);       // the options' andrPlaneAP line
        ads.bannerRotTime = 10;                     // the shortest it takes
        AdEvents.events.Clear();
        Seconds(4.5f);
        Assert.Equal(0f, ads.bannerShown);          // the first pause
        Seconds(1f);
        Assert.Equal(1f, ads.bannerShown);
        Seconds(10f);
        Assert.Equal(0f, ads.bannerShown);          // its rotation time is over
        Seconds(5f);
        Assert.Equal(1f, ads.bannerShown);          // back after the pause (5 s)

        // the network has no interstitial once: another is asked for
        AdEvents.events.Clear();
        ads.HandleInterstitialFailedToLoad(null, new AdFailedToLoadEventArgs { Message = "No fill" });
        Seconds(0.1f);
        Assert.Contains("interstitial loaded", AdEvents.events);

        Fly();
        Fly();
        Assert.DoesNotContain("interstitial opened", AdEvents.events);
        Fly();
        Assert.Contains("interstitial closed", AdEvents.events);
        Assert.Equal(0f, ads.loadCount);

        // a store that answers paid: the item is unlocked and the ads stop
        GoogleIAB.answer = sku => new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
        try
        {
            Game.Do("click Model:");
            Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 3 && Game.Screen().Contains("Next")));
            Show("Trainer 40");
            Game.Do("click Purchase");
        }
        finally { GoogleIAB.answer = null; }
        Assert.Equal(1f, Shown.purchasedState);
        Assert.NotEqual(0f, Shown.state);
        Assert.Equal(1f, PlayerPrefs.GetFloat("plane.trainer40"));
        Game.Do("click Home");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
        Assert.Equal(1, ctx.totalPurchased);
        Assert.Equal(0f, ads.bannerShown);
        AdEvents.events.Clear();
        Seconds(6f);
        Fly(); Fly(); Fly();
        Assert.Empty(AdEvents.events);
    }

    [Fact]
    public void WithoutTheServerTheShopShowsTheLocalContentAndDeletesAnImportedModel()
    {
        GoogleIABManager.Reset();
        Assert.True(Game.ToMainMenu());
        Assert.All(ctx.modelItems, g => Assert.Equal(1f, g.localContent));
        // a model folder as the import leaves it, joined to the list as the import's Job does
        string dir = Application.persistentDataPath + "/MyHeli";
        FileUtils.WriteAllLines(dir, "", "params.txt", new[] { "modelType 0" });
        File.WriteAllBytes(dir + "/image.jpg", new byte[] { 1 });
        ctx.loadDownloadedModels();

        Game.Do("click Model:");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 3 && Game.Screen().Contains("Next")));
        Game.Do("click Helis/Quads");
        for (int i = 0; i < 6 && !Game.Screen().Contains("MyHeli"); i++)
            Game.Do("click Next");
        Assert.Contains("button [delete] Delete", Game.Screen());
        Assert.DoesNotContain("In Store", Game.Screen());
        string current = ctx.modelItems[ctx.curModel].title;
        Game.Do("click Delete");
        Assert.False(Directory.Exists(dir));
        Assert.DoesNotContain(ctx.modelItems, g => g.title == "MyHeli");
        Assert.Same(ctx.modelItems, PurchaseMenu.gItems);
        Assert.Equal(current, ctx.modelItems[ctx.curModel].title);   // the chosen model stays chosen
    }
}
