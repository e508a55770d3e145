/*
 * Drives a scene of the car through simulated input and time to check each job end to end.
 * SceneTest builds one CarScene per test and wraps every input change in a one-frame wait, so each
 * press or release lands in its own 1/60 s frame. JobTests then steers, drives and taps buttons
 * through those helpers. It asserts on the event posts, feedback plays, gauge values and
 * transforms that the scene records. Tests that step Host directly bypass Scene.Wait to control
 * the frame length.
 */
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh scene for each test, with input pressed as a player would.
/// </summary>
public abstract class SceneTest
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so this initializer gives every test its
    /// own scene.
    /// </summary>
    protected readonly CarScene Scene = new();

    /// <summary>
    /// Ability components are looked up on this object, the car's own GameObject.
    /// </summary>
    protected GameObject Body => Scene.Car.gameObject;

    /// <summary>
    /// Each state change is followed by a single 1/60 s frame, so a Tap spans two frames: held for
    /// one, then released for one.
    /// </summary>
    protected void Press(string button)
    {
        Input.Hold(button, true);
        Scene.Wait(1 / 60f);
    }

    protected void Release(string button)
    {
        Input.Hold(button, false);
        Scene.Wait(1 / 60f);
    }

    protected void Tap(string button)
    {
        Press(button);
        Release(button);
    }

    /// <summary>
    /// Full throttle until the car is at its top speed.
    /// </summary>
    protected void DriveToSpeed()
    {
        Input.SetAxis("Vertical", 1);
        Scene.Wait(2);
    }

    /// <summary>
    /// Raises the sphere by 3 units and runs one frame; the tests use it to put the car in the air.
    /// </summary>
    protected void Lift()
    {
        Scene.Sphere.transform.position += new Vector3(0, 3, 0);
        Scene.Wait(1 / 60f);
    }
}

/// <summary>
/// One test a job, through the scene as the program joins it.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void Throttle_drives_along_the_heading_and_steering_turns_it()
    {
        DriveToSpeed();
        var position = Scene.Car.transform.position;
        // Full throttle must move the car forward more than 40 along z while x stays within 0.01
        // of 20, and it must still be on the ground.
        Assert.True(position.z > 40 && Mathf.Abs(position.x - 20) < 0.01f && Scene.Car.Grounded);

        Input.SetAxis("Horizontal", 1);
        Scene.Wait(0.3f);
        // Euler angles run from 0 to 360, so a right turn reads as a small positive yaw; a left
        // turn would wrap to near 360 and fail this range.
        Assert.InRange(Scene.Car.transform.eulerAngles.y, 10, 180);
    }

    [Fact]
    public void Starter_attaches_each_asset_and_binds_its_button()
    {
        Scene.Wait(0.1f);
        Assert.NotNull(Body.GetComponent<CarJump>());
        Assert.NotNull(Body.GetComponent<CarDrift>());
        Assert.NotNull(Body.GetComponent<CarBoost>());

        Input.SetAxis("Horizontal", 1);
        Tap("Special1");
        Tap("Special2");
        Tap("LeftControl");
        // One tap per button gives exactly one start post for each ability, showing each button
        // reaches its own ability.
        Assert.Single(Scene.Jump.e_jumpChargeStart.Posts);
        Assert.Single(Scene.Drift.e_DriftStart.Posts);
        Assert.Single(Scene.Boost.e_startBoost.Posts);
    }

    [Fact]
    public void Boost_pushes_fills_the_gauge_then_drains_it()
    {
        DriveToSpeed();
        var speed = Scene.FlatSpeed;
        Tap("LeftControl");
        // The push must add at least 80% of InitialBoost on top of the top speed measured before
        // the tap.
        Assert.True(Scene.FlatSpeed > speed + Scene.Boost.InitialBoost * 0.8f);
        Assert.Equal(1, Scene.SpeedLinesOn.Plays);
        Assert.Single(Scene.Boost.e_startBoost.Posts);

        // The two waits bracket the end of the push to within 0.1 s either side of
        // ContinousBoostDuration; the gauge is near full just before it.
        Scene.Wait(Scene.Boost.ContinousBoostDuration - 0.1f);
        Assert.InRange(Scene.Gauge.value, 0.95f, 1);
        Assert.Empty(Scene.Boost.e_endBoost.Posts);
        Scene.Wait(0.2f);
        Assert.Single(Scene.Boost.e_endBoost.Posts);
        Assert.Equal(1, Scene.SpeedLinesOff.Plays);

        // The gauge drains linearly over the cooldown: about 0.5 at its midpoint and about 0 at
        // its end.
        Scene.Wait(Scene.Boost.CooldownAfterBoost / 2);
        Assert.InRange(Scene.Gauge.value, 0.45f, 0.55f);
        Scene.Wait(Scene.Boost.CooldownAfterBoost / 2);
        Assert.InRange(Scene.Gauge.value, 0, 0.05f);
    }

    [Fact]
    public void Boost_push_is_the_same_at_any_frame_rate()
    {
        DriveToSpeed();
        Tap("LeftControl");
        Scene.Wait(1.5f);
        var speed = Scene.FlatSpeed;
        // 240 frames of 1/240 s make one second at 240 fps, and the speed must stay within 3% of
        // its value at the default step.
        for (int frame = 0; frame < 240; frame++)
        {
            Host.Step(1 / 240f);
        }
        Assert.InRange(Scene.FlatSpeed, speed * 0.97f, speed * 1.03f);
    }

    [Fact]
    public void Drift_takes_over_steering_and_a_long_one_boosts()
    {
        DriveToSpeed();
        Input.SetAxis("Horizontal", 1);
        Press("Special2");
        Scene.Wait(0.1f);
        Assert.All(Scene.Trails, trail => Assert.True(trail.emitting));
        // While drifting, the car has neither control nor steering.
        Assert.False(Scene.Car.HasControl || Scene.Car.CanSteer);
        Assert.Equal(1, Scene.DriftStartFeedback.Plays);

        // Steering into the drift charges 2 per second, past the threshold of 2.
        Scene.Wait(1.2f);
        Release("Special2");
        Assert.Single(Scene.Drift.e_DriftBoost.Posts);
        Assert.True(Scene.Car.HasControl && Scene.Car.CanSteer);
        Assert.All(Scene.Trails, trail => Assert.False(trail.emitting));
        Assert.Equal(1, Scene.SpeedLinesOn.Plays);

        // About 2.6 of charge gives 3 × 2.6 / 5 = 1.56 s of boost.
        Scene.Wait(1.4f);
        // The boost ends between 1.4 s and 1.8 s after release, which brackets the 1.56 s worked
        // out above.
        Assert.Equal(0, Scene.SpeedLinesOff.Plays);
        Scene.Wait(0.4f);
        Assert.Equal(1, Scene.SpeedLinesOff.Plays);
    }

    [Fact]
    public void Charged_jump_throws_the_car_up_and_it_lands()
    {
        // Set before the 0.1 s settling frame so the jump reads the shortened charge time.
        Scene.Jump._maxChargeTime = 2;
        Scene.Wait(0.1f);
        Press("Special1");
        // Half the charge time is half way along the linear curve: 1 + 4 × 0.5 = 3, thrown up at
        // 3 × 20 / 4 = 15.
        Scene.Wait(1);
        Release("Special1");
        // A band around the expected 15 allows for one frame of gravity and frame timing.
        Assert.InRange(Scene.Sphere.linearVelocity.y, 14, 16.5f);
        Scene.Wait(0.2f);
        Assert.True(Scene.Sphere.position.y > 2 && !Scene.Car.Grounded);
        Scene.Wait(4);
        Assert.True(Scene.Car.Grounded);
    }

    [Fact]
    public void Engine_sound_follows_the_car()
    {
        DriveToSpeed();
        Assert.Single(Scene.MotorStart.Posts);
        // The speed parameter matches the flat speed to 3 decimal places.
        Assert.Equal(Scene.FlatSpeed, Scene.Speed.GetValue(Body), 3);

        Scene.Audio.PlayHonk();
        Scene.Audio.StopDriving();
        Assert.Single(Scene.Honk.Posts);
        Assert.Single(Scene.MotorStop.Posts);
        Object.Destroy(Scene.Root);
        // Destroying the root posts a second stop even though StopDriving has already posted one.
        Assert.Equal(2, Scene.MotorStop.Posts.Count);
    }

    [Fact]
    public void Wall_hit_at_steady_speed_crashes_with_the_average_speed()
    {
        DriveToSpeed();
        Scene.Hit(6);
        Assert.Single(Scene.Crash.Posts);
        // At a steady speed the average equals the current flat speed, compared to 1 decimal
        // place.
        Assert.Equal(Scene.FlatSpeed, Scene.CrashSpeed.GetValue(Scene.Sphere.gameObject), 1);
        Assert.Equal(1, Scene.CrashFeedback.Plays);
    }

    [Fact]
    public void Antenna_bends_sideways_within_its_limits()
    {
        // Frames at the physics rate and a held velocity give a steady sideways motion.
        for (int frame = 0; frame < 20; frame++)
        {
            // The velocity is set again on every frame so that each step sees the same sideways
            // motion.
            Scene.Sphere.linearVelocity = new Vector3(30, 0, 0);
            Host.Step(Time.fixedDeltaTime);
        }
        // A paused frame (time scale 0) leaves the bend as it is.
        Host.Step(0);
        var previous = Vector3.zero;
        for (int i = 0; i < Scene.AntennaSegments.Count; i++)
        {
            var position = Scene.AntennaSegments[i].localPosition;
            // Segments sit 0.25 apart in height, and the horizontal step between neighbours is at
            // most 0.5 plus a small tolerance.
            Assert.Equal(0.25f * (i + 1), position.y, 4);
            Assert.True(Vector3.Scale(position - previous, new Vector3(1, 0, 1)).magnitude <= 0.5f + 1e-4f);
            previous = position;
        }
        Assert.True(Scene.AntennaSegments[0].localPosition.x > 0.3f);
    }

    [Fact]
    public void Rope_antenna_hangs_from_its_root_and_follows_it()
    {
        var start = Scene.RopePoints[0].position;
        DriveToSpeed();
        var points = Scene.RopePoints;
        // The root has moved on by one physics step since the rope was solved.
        Assert.True((points[0].position - Scene.RopeRoot.position).magnitude < 0.4f);
        // The root has travelled more than 20 units, so the rope was carried along with it.
        Assert.True((points[0].position - start).magnitude > 20);
        for (int i = 1; i < points.Count; i++)
        {
            // Links are 0.3 long when compared to 1 decimal place, and each point lies higher than
            // the one before it.
            Assert.Equal(0.3f, (points[i].position - points[i - 1].position).magnitude, 1);
            Assert.True(points[i].position.y > points[i - 1].position.y);
        }
    }
}
