/*
 * Drives the game through startup, the main menu and the Weather panel, then checks the wind
 * scripts, file helpers, field parameters, licence handling and tiled-level progress. StartupTests
 * runs the game through Game and reads the shared Context singleton. StartupRulesTests mostly
 * builds GameItem, Wind, LicenseManager and WorldControl objects directly. Only the licence and
 * tile tests call Game.Start first.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartUpShowsTheLoadingScreenLoadsTheContentAndReachesTheMainMenu()
    {
        Game.Start();
        // RunUntil must return true here, so the loading screen has to show before the main menu
        // check on the next line.
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Still loading...")));
        // Level 1 with a Start button is the main menu.
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
        Context ctx = Context.getContext();
        Assert.Contains(ctx.landItems, g => g.title == "Lake" && g.landBoatFlag == 1f && g.state == 1f);
        Assert.NotNull(ctx.model);
        string menu = Game.Screen();
        Assert.Contains(ctx.modelItems[ctx.curModel].title, menu);
        Assert.Contains("Field: " + ctx.landItems[ctx.curLandscape].title, menu);
        Assert.Contains("Wind: No Wind", menu);
        Assert.Contains("Camera: Fixed", menu);

        Game.Do("click Start");
        // Clicking Start must lead to level 2, whose screen shows Reset.
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 2 && Game.Screen().Contains("Reset")));
    }

    [Fact]
    public void AWindPresetChosenInTheWeatherPanelIsLoadedAndBlows()
    {
        Assert.True(Game.ToMainMenu());
        Context ctx = Context.getContext();
        // Before any preset is chosen, the wind at a sample point is exactly zero.
        Assert.Equal(Vector3.zero, ctx.wind.getWindVect(new Vector3(10, 0, 5)));
        Game.Do("click Wind: No Wind");
        Game.Do("click Steady Wind");
        Assert.Contains("A steady wind of 4 m/s", Game.Screen());
        Game.Do("slider slider1 0.75");  // 150%
        Game.Do("slider slider2 0.75");  // from 90 degrees
        Game.Do("click Select");
        Assert.Contains("Wind: Steady Wind", Game.Screen());
        Vector3 w = ctx.wind.getWindVect(new Vector3(10, 0, 5));
        // The 4 m/s preset at 150% gives 4 × 1.5 = 6 m/s.
        Assert.Equal(6f, w.magnitude, 3);
        // Blowing from 90 degrees leaves no x component.
        Assert.Equal(0f, w.x, 3);
    }

    [Fact]
    public void WindScriptsReadTheirCurvesSourcesAndMasks()
    {
        WindCurve gen = WindCurve.loadScript("wind", "GustyDay1").winDef[0].winGen[0];
        Assert.Equal(0.7f, gen.getValue(2), 4);   // halfway from (0, 0.4) to (4, 1)
        Assert.Equal(0.7f, gen.getValue(22), 4);  // a period of 20 on
        gen.update(2f);                           // moved 2 along x at 1 a second
        // After the curve moves 2 along x, reading at 2 gets the value that was at 0, which is
        // 0.4.
        Assert.Equal(0.4f, gen.getValue(2), 4);

        // the thermal of Summer Day 1 (turned 90 degrees to blow up) rises at its place only, once it builds up
        var wind = new Wind(null) { windScriptName = "SummerDay1", loadFlag = 1f };
        // 20 seconds of calculation lets the thermal build up before it is sampled.
        wind.calcWind(20f);
        Assert.Equal(1.5f, wind.getWindVect(new Vector3(30, 0, 20)).y, 3);
        // Far from the thermal's place, there is no upward wind.
        Assert.Equal(0f, wind.getWindVect(new Vector3(100, 0, 100)).y, 3);

        // each of the presets the Weather panel offers loads; all but the calm one blow
        var ctx = new Context();
        // This fills wfName with the preset names that the loop below loads one by one.
        ctx.bildWindNames();
        foreach (string name in ctx.wfName)
        {
            var w = new Wind(null) { windScriptName = name, loadFlag = 1f };
            w.calcWind(5f);
            Assert.NotEmpty(w.ws.description);
            // After 5 seconds, every preset except DeadCalm must give more than 0.1 at the origin.
            Assert.Equal(name != "DeadCalm", w.getWindVect(Vector3.zero).magnitude > 0.1f);
        }
    }
}

public class StartupRulesTests
{
    [Fact]
    public void FileUtilsJoinsItsPathPartsAndKeepsNoFileForAFailedRead()
    {
        // A fresh folder per run, with forward slashes, so the expected joined paths compare
        // exactly.
        string dir = Path.Combine(Path.GetTempPath(), "simfiles-" + System.Guid.NewGuid().ToString("N")).Replace('\\', '/');
        Assert.Equal(dir + "/a/b.txt", FileUtils.getStoredFileName(dir + "/", "a", "b.txt"));
        // An empty base and folder leave the file name unchanged.
        Assert.Equal("/x/y.png", FileUtils.getStoredFileName("", "", "/x/y.png"));
        FileUtils.WriteAllLines(dir, "m/n", "l.txt", new[] { "1", "2" });
        Assert.Equal(new[] { "1", "2" }, FileUtils.ReadAllLines(dir, "m/n", "l.txt"));
        Assert.Equal(new[] { "1", "2" }, FileUtils.readWebFileLines("file://" + dir + "/m/n/l.txt"));
        // A web read of a missing file gives null, not an empty array.
        Assert.Null(FileUtils.readWebFileLines("file://" + dir + "/none.txt"));
        FileUtils.WriteAllLines(dir, "", "none.txt", null);
        // Writing null lines leaves nothing to read, so the read returns null.
        Assert.Null(FileUtils.ReadAllLines(dir, "", "none.txt"));
        Assert.Equal(new[] { dir + "/m" }, FileUtils.GetDirectories(dir));
        FileUtils.DeleteDir(dir + "/m", "");
        // Deleting the only subfolder leaves GetDirectories empty.
        Assert.Empty(FileUtils.GetDirectories(dir));
    }

    [Fact]
    public void AFieldsParamsAreReadPastBlankLinesWithTheirDotsAndWithoutFlagsTakeEveryModel()
    {
        Game.InCommaLocale(() =>
        {
            // The blank line sits between parameters, so lookups must still reach modelStartPos
            // and gameType after it.
            var field = new GameItem { paramLines = new[] { "conentType 3", "", "modelStartPos 4 -1.5 0", "gameType 1" } };
            // The text uses a dot for the decimal, while the check runs inside InCommaLocale, and
            // it must still read as -1.5.
            Assert.Equal(new Vector3(4, -1.5f, 0), field.getParamVect(Vector3.zero, "modelStartPos", 0));
            Assert.Equal(1f, field.getParamNum("gameType", 0));
            // The field sets none of the four land flags, and all four come out as 1.
            Assert.Equal(new[] { 1f, 1f, 1f, 1f }, new[] { field.landBoatFlag, field.landCarFlag, field.landHeliFlag, field.landPlaneFlag });
            var lake = new GameItem { paramLines = new[] { "landBoatFlag 1" } };
            lake.loadParams();
            // Once one flag is given, the ones left out stay 0.
            Assert.Equal(new[] { 1f, 0f, 0f, 0f }, new[] { lake.landBoatFlag, lake.landCarFlag, lake.landHeliFlag, lake.landPlaneFlag });
        });
    }

    [Fact]
    public void TheLicenceServerRefusesAndTheMembersStoreContentIsLocked()
    {
        Game.Start();
        Context ctx = Context.getContext();
        var lm = new LicenseManager(ctx);
        var store = new GameItem { state = 5f };
        var local = new GameItem { state = 1f, localContent = 1f };
        lm.licenseTest(new[] { store, local }, null, 1f);
        // membersFlag is not yet set, so the store item keeps its state of 5.
        Assert.Equal(5f, store.state);      // no licence check outside the members' version

        ctx.membersFlag = 1f;
        Assert.Equal(1, lm.login(ctx.webAddress));
        // The login returns 1, but membersLogin remains 0.
        Assert.Equal(0f, ctx.membersLogin);
        lm.licenseTest(new[] { store, local }, null, 1f);
        Assert.Equal(0f, store.state);
        // The store item is locked to state 0, while the local item keeps its state of 1.
        Assert.Equal(1f, local.state);
    }

    [Fact]
    public void CompletingEachSectorOfATiledFieldCompletesItsLevel()
    {
        Game.Start();
        var tm = new GameObject("TileManager(Clone)");
        for (int i = 0; i < 2; i++)
        {
            var sector = new GameObject("Sector" + i);
            sector.transform.SetParent(tm.transform);
            var tile = new GameObject("Tile");
            tile.transform.SetParent(sector.transform);
            // The two sectors' tiles face 0 and -90 degrees.
            tile.transform.rotation = Quaternion.Euler(0, -90 * i, 0);
        }
        var level = new GameItem();
        var wc = new WorldControl(level, tm);
        // The first tile's entry axis is +z.
        Assert.Equal(new Vector3(0, 0, 1), wc.lastTile.getEntryAxis());
        wc.curLevel.curSector.sectorCompleted = true;
        // Finishing sector 0 moves the index to 1 without completing the level.
        Assert.Equal(1, wc.getSectorInd());
        Assert.False(level.levelCompleted);
        Assert.Equal(new Vector3(1, 0, 0), wc.lastTile.getEntryAxis());
        // The turned second tile enters along +x, with direction -1.
        Assert.Equal(-1f, wc.lastTile.direction);
        wc.curLevel.curSector.sectorCompleted = true;
        // Finishing the last sector completes the level.
        Assert.True(level.levelCompleted);
    }
}
