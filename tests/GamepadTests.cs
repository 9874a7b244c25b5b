using UnityEngine;
using Xunit;

public class GamepadTests
{
    static void ToWizard()
    {
        Assert.True(Game.ToMainMenu());
        Game.Do("click Controls Setup");
        Game.Do("click ButtonObject1");  // Controls: Touch
        Game.Do("click GamePad");        // no saved controls: the wizard
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Center all sticks")));
        Game.Do("click Start");
    }

    [Fact]
    public void TheWizardAssignsTheAxisMovedAtEachStepSavesThemAndTheControllerReadsThem()
    {
        ToWizard();
        // throttle forward reads -1 on this pad, rudder right +1, elevator forward -1, aileron right +1
        foreach (var (prompt, step) in new[] { ("1. Hold LEFT stick full FORWARD", "X2 -1"), ("2. Hold LEFT stick full RIGHT", "X4 1"),
                                               ("3. Hold RIGHT stick full FORWARD", "X6 -1"), ("4. Hold RIGHT stick full RIGHT", "X5 1") })
        {
            Assert.Contains(prompt, Game.Screen());
            Game.Do("axis " + step);
            Game.Do("frames 10");
        }
        Assert.Contains("Control Sticks Assigned", Game.Screen());
        Context ctx = Context.getContext();
        Assert.Equal(1f, ctx.ctl.getAxis(3), 3);   // throttle, X2 held forward, in the wizard's check of the movement
        Game.Do("axis X2 0");
        Game.Do("axis X5 -1");
        Assert.Equal(-1f, ctx.ctl.getAxis(1), 3);  // aileron left
        Game.Do("axis X5 0");
        Assert.Equal(0f, ctx.ctl.getAxis(1), 3);   // centred (Controller's gamepad channels are static: left at rest)

        Game.Do("click Save");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1));
        var saved = new ControlerData();
        saved.fromString(PlayerPrefs.GetString("GamePadData"));
        Assert.Equal(new[] { 4, 5, 1, 3 }, saved.ctlChanInd);
        Assert.Equal(new[] { 1f, -1f, -1f, 1f }, saved.ctlChanDir);
        Assert.Equal("X2", saved.ctlChanName[2]);
    }

    [Fact]
    public void AStepWithNoMovementSaysSoAndRetryStartsAgain()
    {
        ToWizard();
        Game.Do("axis X3 0.2");  // within the dead zone
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("No stick movement detected"), 700));
        Game.Do("click Retry");
        Assert.Contains("Center all sticks", Game.Screen());
    }
}
