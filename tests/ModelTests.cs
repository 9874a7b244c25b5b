// The sample models as the game builds them (main menu, Start, the flight level: Context and ModelControl), flown
// a few seconds with the sticks as the touch sticks set them (Controller's axes); and ParamsRecord's rules.
using UnityEngine;
using Xunit;

public class ModelTests
{
    // the flight level with the sample model of that product id on the field of that folder (its params lines as
    // edit leaves them)
    static Context Fly(string productId, string field, System.Func<string[], string[]> edit = null)
    {
        Assert.True(Game.ToMainMenu());
        Context ctx = Context.getContext();
        ctx.curModel = System.Array.FindIndex(ctx.modelItems, g => g.productIdentifier == productId);
        ctx.curLandscape = System.Array.FindIndex(ctx.landItems, g => g.path == "landscapes/" + field);
        if (edit != null)
        {
            ctx.modelItems[ctx.curModel].paramLines = edit(ctx.modelItems[ctx.curModel].paramLines);
        }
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
        Sticks(ctx, 60, 1);
        // the wheels braked while it stood at idle roll again once the throttle is up
        foreach (UniversalWheel w in ctx.model.GetComponentsInChildren<UniversalWheel>())
        {
            Assert.True(Mathf.Abs(w.RPM) > 50, w.name + " rpm " + w.RPM);
        }
        Sticks(ctx, 300, 1);
        Assert.True(body.velocity.magnitude > 10, "speed " + body.velocity.magnitude);
        Assert.True(ctx.model.transform.position.y > ground + 2, "height " + ctx.model.transform.position.y);
        // a mixer that follows the speed (controlMode 1) reads it in mph: 0 to 100 mph give -1 to 1
        SimMixer mx = new SimMixer("mixer", "speed");
        mx.pr = new ParamsRecord(new[] { "controlMode 1", "mode1HighSpeedMPH 100", "mode1LinkRatio 1" });
        mx.mctx = ctx.model.GetComponent<ModelControl>();
        mx.Start();
        Assert.Equal(body.velocity.magnitude * 2.2369f / 50 - 1, mx.getControlData(1), 3);
    }

    [Theory]
    [InlineData("com.rcsim.boat", "Lake", "waterCoef 300")]
    [InlineData("com.rcsim.plane", "FlyingField", "powerCurveWatts 0 150 250 300 300 280")]
    public void AModelWithoutAPartsParameterRunsOnItsDefault(string productId, string field, string line)
    {
        Context ctx = Fly(productId, field, lines => System.Array.FindAll(lines, l => l != line));
        Vector3 start = ctx.model.transform.position;
        Sticks(ctx, 5, -1);
        Sticks(ctx, 300, 1);
        Vector3 moved = ctx.model.transform.position - start;
        Assert.True(new Vector2(moved.x, moved.z).magnitude > 1, "moved " + moved);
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
        // the pedal let go: the braked wheels keep their full grip while the car is fast
        float speed = ctx.model.GetComponent<Rigidbody>().velocity.magnitude;
        Sticks(ctx, 60, -1);
        Assert.True(ctx.model.GetComponent<Rigidbody>().velocity.magnitude < speed / 2, "speed " + speed + " then " + ctx.model.GetComponent<Rigidbody>().velocity.magnitude);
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
        // at half throttle the outboard's thrust has fallen to nearly nothing just under that throttle's top speed
        Propeller1 prop = ctx.model.GetComponentInChildren<Propeller1>();
        Rigidbody body = ctx.model.GetComponent<Rigidbody>();
        body.isKinematic = true;
        Sticks(ctx, 1, 0);
        float throttle = ctx.model.GetComponent<ModelContext>().rpm;
        Assert.True(throttle > 0.4f, "throttle " + throttle);
        body.velocity = prop.transform.up * prop.maxSpeed * throttle * 0.98f;
        Sticks(ctx, 1, 0);
        Assert.InRange(prop.thrust, 0, 0.05f * prop.thrustOpt);
    }

    [Fact]
    public void AMotorTurningAFlatPropellerTwistsTheModelAgainstIt()
    {
        Context ctx = Fly("com.rcsim.quad", "FlyingField");  // the flight's sticks reach any model's transmitter
        GameObject go = new GameObject("twist");
        new GameObject("prop").transform.parent = go.transform;
        go.transform.position = new Vector3(0, 100, 0);
        ModelControl mc = ModelControl.createModelFromInstanceNew(go,
            new[] { "modelMass 1", "", "part motor motor", "inputThrotName rx", "inputThrotType receiver", "inputThrotChanel 3", "",
                "part propeller prop", "inputMotorName motor", "inputMotorType motor", "inputMotorDriveshaftNumber 1", "propPitchDegree 0" },
            new[] { "part transmitter tx", "", "part receiver rx", "inputName tx", "inputType transmitter" });
        mc.body.useGravity = false;
        Sticks(ctx, 180, 1);
        // no thrust, yet the motor's torque turns the model about the propeller's axis
        Assert.True(mc.body.angularVelocity.y > 0.002f, "turning " + mc.body.angularVelocity.ToString("F4"));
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
