/*
 * Unit tests of the simulator's parts, built directly rather than through a level. They cover
 * propeller thrust and torque from three NACA sections, airfoil coefficients past the stall, the
 * axis gyro's output, a sound loaded from a temporary resource folder, and one wheel carrying and
 * driving a body on a floor. The last two reset the engine first, so that only their own objects
 * take part in its frames.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PartsTests
{
    [Fact]
    public void PropThrustAndTorqueComeFromTheAirfoil()
    {
        foreach (string section in new[] { "NACA-0009", "NACA-0012", "NACA-0015" })
        {
            var af = new Airfoil();
            af.readAirfoils("", "", section);
            // With the second argument at 0 the thrust is exactly zero; raising it from 5 to 8, or
            // the third from 6000 to 8000, raises the thrust.
            Assert.Equal(0f, PropCalc.getPropThrustNt(10, 0, 6000, 1, 0, af));
            float t5 = PropCalc.getPropThrustNt(10, 5, 6000, 1, 0, af);
            Assert.True(t5 > 0);
            Assert.True(PropCalc.getPropThrustNt(10, 8, 6000, 1, 0, af) > t5);
            Assert.True(PropCalc.getPropThrustNt(10, 5, 8000, 1, 0, af) > t5);
            // Unlike thrust, torque is already positive with the second argument at 0, and it
            // grows as that argument grows.
            float q0 = PropCalc.getPropTorque(10, 0, 6000, 1, 0, 0, af);
            Assert.True(q0 > 0);
            Assert.True(PropCalc.getPropTorque(10, 8, 6000, 1, 0, 0, af) > q0);
        }
    }

    [Fact]
    public void AirfoilStallsAndTurnsIntoAPlate()
    {
        var af = new Airfoil();
        // past the stall the lift falls, at 90 degrees it is gone and the drag is a plate's
        Assert.True(af.getLiftCoefV3(20, 1) < af.getLiftCoefV3(9, 1));
        Assert.Equal(0f, af.getLiftCoefV3(90, 1), 2);
        Assert.Equal(2f, af.getDragCoefV3(90, 1), 1);
        // PhysicsWing's attackAngle 175 is 5 degrees of attack
        Assert.Equal(af.getLiftCoefV3(5, 0), af.getLiftCoefV4(175, 3), 4);
        // The sign of the angle flips the lift, so -175 gives the negative of the lift at 5
        // degrees.
        Assert.Equal(-af.getLiftCoefV3(5, 0), af.getLiftCoefV4(-175, 3), 4);
    }

    [Fact]
    public void RateGyroOpposesTheTurnAndHeadingHoldTurnsBack()
    {
        var g = new AxisGyro("Y-Axis");
        float pi2 = 2 * Mathf.PI;
        // the SimGyro defaults: version 1, rate and hold gains 1, both mixes on
        float turning = g.updateGyroAxis(1, 0.02f, 0, 3, 0.0002f * pi2, 5 * pi2, 2 * pi2, 30 * pi2 / 360, 0, 1, 1, 1, 1);
        Assert.True(turning < 0);
        // The same AxisGyro g is reused, so this call follows the turn of the first one: with the
        // rate back at 0 the output stays negative and still turns the model back.
        float stopped = g.updateGyroAxis(1, 0.02f, 0, 0, 0.0002f * pi2, 5 * pi2, 2 * pi2, 30 * pi2 / 360, 0, 1, 1, 1, 1);
        Assert.True(stopped < 0);
        // version 2 lets the heading go while the stick is off centre
        float steering = g.updateGyroAxis(2, 0.02f, 0.5f, 0, 0.0002f * pi2, 5 * pi2, 2 * pi2, 30 * pi2 / 360, 0, 1, 1, 1, 1);
        // In version 2, with the third argument at 0.5 and no turn, the output equals that 0.5 to
        // four places.
        Assert.Equal(0.5f, steering, 4);
    }

    [Fact]
    public void ASoundFromTheResourcesGetsReadyAndPlays()
    {
        EngineHost.Reset();
        string root = Resources.root;
        // The old root is restored in finally right after init, even if init throws.
        Resources.root = Path.Combine(Path.GetTempPath(), "simsound-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Resources.root + "/wavdata");
        File.WriteAllBytes(Resources.root + "/wavdata/heli.wav", new byte[] { 0 });
        var model = new GameObject("model");
        var heli = new SoundResource();
        try { heli.init(1, "wavdata/heli.wav", 1, model, 0); }
        finally { Resources.root = root; }
        bool ready = false;
        // isReady is polled up to three times, since the sound may need more than one call to
        // become ready.
        for (int i = 0; i < 3 && !ready; i++)
            ready = heli.isReady();
        Assert.True(ready);
        Assert.True(heli.isReady());   // asked again (while the model's other sounds load), it stays ready
        heli.playSource();
        AudioSource source = model.transform.Find("audio0").GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.True(source.loop);
    }

    [Fact]
    public void WheelCarriesTheBodyAndDrivesIt()
    {
        EngineHost.Reset();
        var floor = new GameObject("floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        floor.transform.position = new Vector3(0, -0.5f, 0);
        var car = new GameObject("car");
        // At 0.2 the body sits radius 0.1 plus travel 0.1 above the floor's top at y 0, so the
        // wheel just touches with the spring fully extended.
        car.transform.position = new Vector3(0, 0.2f, 0);
        var body = car.AddComponent<Rigidbody>();
        body.mass = 2;
        // Frozen rotation keeps the single wheel from tipping the body, so only its height and
        // forward motion change.
        body.freezeRotation = true;
        var mount = new GameObject("wheel-col");
        mount.transform.parent = car.transform;
        mount.transform.localPosition = Vector3.zero;
        var uw = mount.AddComponent<UniversalWheel>();
        uw.rigidBody = body;
        uw.radius = 0.1f;
        uw.suspensionTravel = 0.1f;
        uw.springRate = 200;
        uw.damping = 30;
        EngineHost.Frames(120);
        // spring compression m*g/k: the body sits 0.0981 m below full extension
        Assert.Equal(0.2f - 2 * 9.81f / 200, car.transform.position.y, 3);
        Assert.Equal(0f, body.velocity.y, 2);
        uw.axisTorque = 0.5f;
        EngineHost.Frames(60);
        Assert.True(body.velocity.z > 1);
        Assert.True(uw.RPM > 0);
        uw.axisTorque = 0;
        // With the torque removed, a brake of 5 over 120 frames brings the forward speed to 0 to
        // one decimal place.
        uw.axisBrake = 5;
        EngineHost.Frames(120);
        Assert.Equal(0f, body.velocity.z, 1);
    }
}
