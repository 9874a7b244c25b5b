/*
 * Exact-number tests of the PID controller's sum and clamps, and of ControlerData's string form of
 * the gamepad channels.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    [Fact]
    public void PidSumsItsTermsAndClampsTheIntegralState()
    {
        var pid = new PIDController();
        // p 0.5*2 + i 0.01*1 (state clamped from 2 to 1) - d 0.2*0.5
        Assert.Equal(0.91f, pid.updatePID(2f, 0.5f), 4);
        // the state stays at its bound: 0.5*2 + 0.01*1 - 0.2*(0.5-0.5)
        Assert.Equal(1.01f, pid.updatePID(2f, 0.5f), 4);
    }

    [Fact]
    public void PidOneClampsItsOutput()
    {
        var pid = new PIDController();
        Assert.Equal(1f, pid.updatePID1(10f, 0f));
        Assert.Equal(-1f, pid.updatePID1(-10f, 0f));
    }

    [Fact]
    public void GamepadDataSurvivesItsStringForm()
    {
        var cd = new ControlerData();
        cd.initCtlChans();
        cd.ctlChanInd[2] = 3;
        cd.ctlChanDir[2] = -1f;
        var back = new ControlerData();
        back.initCtlChans();
        back.fromString(cd.toString());
        Assert.Equal(3, back.ctlChanInd[2]);
        Assert.Equal(-1f, back.ctlChanDir[2]);
        // The name comes from the index: index 3 is "X4".
        Assert.Equal("X4", back.ctlChanName[2]);
    }

    [Fact]
    public void GamepadDataOfTheWrongLengthIsIgnored()
    {
        var cd = new ControlerData();
        cd.initCtlChans();
        cd.fromString("1 2 3");
        // A string of the wrong length leaves the defaults that initCtlChans sets.
        Assert.Equal(0, cd.ctlChanInd[0]);
        Assert.Equal("*X1", cd.ctlChanName[0]);
    }
}
