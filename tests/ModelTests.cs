// The sample models as the game builds them (main menu, Start, the flight level: Context and ModelControl), flown
// a few seconds with the sticks as the touch sticks set them (Controller's axes); and ParamsRecord's rules.
using UnityEngine;
using Xunit;

public class ModelTests
{
    // the flight level with the sample model of that product id on the field of that folder
    static Context Fly(string productId, string field)
    {
        Assert.True(Game.ToMainMenu());
        Context ctx = Context.getContext();
        ctx.curModel = System.Array.FindIndex(ctx.modelItems, g => g.productIdentifier == productId);
        ctx.curLandscape = System.Array.FindIndex(ctx.landItems, g => g.path == "landscapes/" + field);
        Game.Do("click Start");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 2 && ctx.model != null, 300));
        return ctx;
    }

    // holds the sticks for that many frames (1/60 s each); axes 1..4 in the game's stick mode
    static void Sticks(Context ctx, int frames, float throttle, int steerAxis = 4, float steer = 0)
    {
        for (int i = 0; i < frames; i++)
        {
            ctx.ctl.setAxis(3, throttle);
            ctx.ctl.setAxis(steerAxis, steer);
            EngineHost.Frame();
        }
    }

    [Theory]
    [InlineData("com.rcsim.heli")]
    [InlineData("com.rcsim.quad")]
    public void RotorModelStaysDownAtIdleAndClimbsWithThrottle(string productId)
    {
        Context ctx = Fly(productId, "FlyingField");
        ModelControl mc = ctx.model.GetComponent<ModelControl>();
        Assert.Equal(ModelControl.MODELTYPE_HELI, mc.modelType);
        float ground = ctx.model.transform.position.y;
        Sticks(ctx, 180, -1);
        Assert.InRange(ctx.model.transform.position.y, ground - 0.05f, ground + 0.05f);
        Sticks(ctx, 240, 1);
        Assert.True(ctx.model.transform.position.y > ground + 3, "height " + ctx.model.transform.position.y);
        Assert.Equal(0f, mc.modelCrash);
    }

    [Fact]
    public void PlaneGathersSpeedAndLiftsOff()
    {
        Context ctx = Fly("com.rcsim.plane", "FlyingField");
        Rigidbody body = ctx.model.GetComponent<Rigidbody>();
        float ground = ctx.model.transform.position.y;
        Sticks(ctx, 5, -1);
        Sticks(ctx, 360, 1);
        Assert.True(body.velocity.magnitude > 10, "speed " + body.velocity.magnitude);
        Assert.True(ctx.model.transform.position.y > ground + 2, "height " + ctx.model.transform.position.y);
    }

    [Fact]
    public void BoatRunsOnTheLakeAndTurns()
    {
        Context ctx = Fly("com.rcsim.boat", "Lake");
        Vector3 start = ctx.model.transform.position;
        float heading = ctx.model.transform.eulerAngles.y;
        Assert.DoesNotContain("AP:", Game.Screen());
        // a boat steers on the stick that aileron has for planes (controlModeBoat 6); right turns it right
        Sticks(ctx, 300, 1, 1, 1);
        Vector3 moved = ctx.model.transform.position - start;
        Assert.True(new Vector2(moved.x, moved.z).magnitude > 3, "moved " + moved);
        Assert.InRange(ctx.model.transform.position.y, -2.3f, -1.7f);
        Assert.True(Mathf.DeltaAngle(heading, ctx.model.transform.eulerAngles.y) > 10);
    }

    [Fact]
    public void CarDrivesAndSteers()
    {
        Context ctx = Fly("com.rcsim.car", "CarTrack");
        Vector3 start = ctx.model.transform.position;
        Sticks(ctx, 5, -1);
        Sticks(ctx, 300, 1);
        // 5 s straight along the track, between its kerbs (x -6 and 6)
        Assert.True(ctx.model.transform.position.z - start.z > 10, "moved " + (ctx.model.transform.position - start));
        Assert.InRange(ctx.model.transform.position.x, -6f, 6f);
        Assert.Equal(0f, ctx.crashFlag);
        float heading = ctx.model.transform.eulerAngles.y;
        Sticks(ctx, 40, 0.3f, 1, 1);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, ctx.model.transform.eulerAngles.y)) > 20);
    }

    [Fact]
    public void TransformerSwitchesFromQuadToPlane()
    {
        Context ctx = Fly("com.rcsim.vtol", "FlyingField");
        ModelControl mc = ctx.model.GetComponent<ModelControl>();
        Assert.Equal(16f, ctx.modelTransState);
        Assert.Equal(1f, mc.transDroneEngine);
        Sticks(ctx, 60, -1);
        Assert.Contains("Dr:100", Game.Screen());
        Game.Do("click btr2");
        Sticks(ctx, 150, -1);
        Assert.Equal(2f, mc.modelTransState);
        Assert.Equal(2f, ctx.modelTransState);
        Assert.Equal(1f, mc.transPlaneSwitch);
        Assert.Equal(1f, mc.transPlaneEngine);
        Assert.Equal(0f, mc.transDroneEngine);
    }

    [Fact]
    public void PrefabRunBoatMovesOnItsOwnComponents()
    {
        Context ctx = Fly("com.rcsim.skiff", "Lake");
        Assert.Null(ctx.model.GetComponent<ModelControl>());
        Assert.NotNull(ctx.model.GetComponent<ModelContext>());
        Vector3 start = ctx.model.transform.position;
        float heading = ctx.model.transform.eulerAngles.y;
        Game.Do("touch 2 960 180");
        Game.Do("touch 2 1102 180");  // the right stick full right: its rudder turns it right
        Sticks(ctx, 180, 1);
        Vector3 moved = ctx.model.transform.position - start;
        Assert.True(new Vector2(moved.x, moved.z).magnitude > 3, "moved " + moved);
        Assert.InRange(ctx.model.transform.position.y, -2.3f, -1.7f);
        Assert.True(Mathf.DeltaAngle(heading, ctx.model.transform.eulerAngles.y) > 10, "heading " + ctx.model.transform.eulerAngles.y);
    }

    [Fact]
    public void ParamsGiveTheirDefaultWhereAValueIsMissing()
    {
        var pr = new ParamsRecord(new[] { "// a part", "powerCurveWatts 0 90 120", "CG 0 0.1", "name x y" });
        pr.addLines(new[] { "name z" });
        // a list ends where its index gives P_ERR (SimMotor reads its power curve so)
        Assert.Equal(120f, pr.getParamNum("powerCurveWatts", 2));
        Assert.Equal(ParamsRecord.P_ERR, pr.getParamNum("powerCurveWatts", 3));
        Assert.Equal(ParamsRecord.P_ERR, pr.getParamNum("missing", 0));
        Assert.Equal(5f, pr.getParamNum(5f, "name"));
        Assert.Equal(Vector3.one, pr.getParamVect(Vector3.one, "CG"));
        // later lines replace a key (a model's own over its template's)
        Assert.Equal("z", pr.getParamVal(null, "name"));
        Assert.Null(pr.getParamVal(null, "name", 1));
    }
}
