/*
 * Checks the edge cases and refusals behind the jobs, using the same scene helpers as the job
 * tests. It covers slow or airborne driving, locked input, boost and jump cooldowns, drift
 * cancellation, steering needed to start a drift, crash conditions and an empty ability slot. Each
 * test counts event posts or feedback plays to show whether a press was taken or ignored.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on.
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void Reverse_is_scaled_and_no_turning_when_slow_or_push_in_the_air()
    {
        Input.SetAxis("Horizontal", 1);
        Scene.Wait(0.5f);
        // Full steering at rest leaves the yaw at exactly 0.
        Assert.Equal(0, Scene.Car.transform.eulerAngles.y);

        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", -1);
        Scene.Wait(2);
        // Full reverse settles at a quarter of 15, which is 3.75, with a 10% margin: 3.375 to
        // 4.125.
        Assert.InRange(Scene.FlatSpeed, 15 * 0.25f * 0.9f, 15 * 0.25f * 1.1f);
        Assert.True(Scene.Car.transform.position.z < 30);

        Scene.Sphere.linearVelocity = Vector3.zero;
        Input.SetAxis("Vertical", 1);
        Lift();
        Scene.Wait(0.3f);
        // With the car stopped and lifted, throttle adds no flat speed.
        Assert.Equal(0, Scene.FlatSpeed);
    }

    [Fact]
    public void Locked_input_gives_no_throttle_and_no_ability_starts_but_a_release_cancels()
    {
        Scene.Wait(0.1f);
        Press("Special1");
        // Input is locked between press and release, yet the release still posts one performed
        // jump.
        Scene.Level.InputAllowed = false;
        Release("Special1");
        Assert.Single(Scene.Jump.e_jumpPerformed.Posts);

        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Tap("Special2");
        Tap("LeftControl");
        Scene.Wait(0.5f);
        Assert.Equal(0, Scene.FlatSpeed);
        Assert.Empty(Scene.Drift.e_DriftStart.Posts);
        Assert.Empty(Scene.Boost.e_startBoost.Posts);
    }

    [Fact]
    public void Boost_ignores_presses_until_push_and_cooldown_are_over()
    {
        Scene.Wait(0.1f);
        Tap("LeftControl");
        Scene.Wait(2);
        Tap("LeftControl");
        // The third tap comes about 0.5 s before push plus cooldown have run out, so it is
        // ignored; the fourth comes about 0.1 s after and is taken.
        Scene.Wait(Scene.Boost.ContinousBoostDuration + Scene.Boost.CooldownAfterBoost - 2.5f);
        Tap("LeftControl");
        Assert.Single(Scene.Boost.e_startBoost.Posts);

        Scene.Wait(0.5f);
        Tap("LeftControl");
        Assert.Equal(2, Scene.Boost.e_startBoost.Posts.Count);
    }

    [Fact]
    public void Short_drift_cancels_and_a_lost_drift_gives_no_boost()
    {
        DriveToSpeed();
        Input.SetAxis("Horizontal", 1);
        Press("Special2");
        Scene.Wait(0.5f);
        Release("Special2");
        // Half a second of charge, about 1, is under the threshold, so the release cancels.
        Assert.Single(Scene.Drift.e_DriftCancel.Posts);

        // Charged past the threshold, then slowed down or lifted off: no boost either way.
        Press("Special2");
        Scene.Wait(1.2f);
        // Stopping the car cancels the drift and returns control before the button is let go.
        Scene.Sphere.linearVelocity = Vector3.zero;
        Scene.Wait(0.1f);
        Assert.Equal(2, Scene.Drift.e_DriftCancel.Posts.Count);
        Assert.True(Scene.Car.HasControl);
        Release("Special2");

        // Horizontal is still 1 here, so the new press starts a drift at once.
        DriveToSpeed();
        Press("Special2");
        Scene.Wait(1.2f);
        Lift();
        Scene.Wait(0.1f);
        Assert.Equal(3, Scene.Drift.e_DriftCancel.Posts.Count);
        Assert.Empty(Scene.Drift.e_DriftBoost.Posts);
    }

    [Fact]
    public void Drift_pressed_without_steering_starts_once_steering_comes()
    {
        DriveToSpeed();
        Press("Special2");
        Scene.Wait(0.2f);
        // With no steering input, holding the button starts nothing.
        Assert.Empty(Scene.Drift.e_DriftStart.Posts);

        Input.SetAxis("Horizontal", -1);
        Scene.Wait(1 / 60f);
        // Steering in either direction starts the held drift on the very next frame.
        Assert.Single(Scene.Drift.e_DriftStart.Posts);
    }

    [Fact]
    public void Jump_charges_only_on_the_ground_and_cools_down_after_a_jump()
    {
        Scene.Wait(0.1f);
        Lift();
        Tap("Special1");
        // An airborne press posts no charge start.
        Assert.Empty(Scene.Jump.e_jumpChargeStart.Posts);

        // Leaving the ground while charging cancels and starts no cooldown.
        Scene.Wait(1);
        Press("Special1");
        Lift();
        Release("Special1");
        Assert.Single(Scene.Jump.e_jumpCanceled.Posts);
        Assert.Empty(Scene.Jump.e_jumpPerformed.Posts);

        // Held to the max charge time, it jumps by itself.
        Scene.Wait(1);
        Press("Special1");
        Scene.Wait(Scene.Jump._maxChargeTime);
        // Holding for the full charge time performs the jump without a release.
        Assert.Single(Scene.Jump.e_jumpPerformed.Posts);
        Release("Special1");

        Scene.Wait(5);
        Tap("Special1");
        // Five seconds after the jump, the tap still falls inside the cooldown, so the count stays
        // at 2 until the rest of _cooldownTime has passed.
        Assert.Equal(2, Scene.Jump.e_jumpChargeStart.Posts.Count);
        Scene.Wait(Scene.Jump._cooldownTime - 5);
        Tap("Special1");
        Assert.Equal(3, Scene.Jump.e_jumpChargeStart.Posts.Count);
    }

    [Fact]
    public void Crash_sound_needs_a_wall_and_no_speeding_up()
    {
        DriveToSpeed();
        Scene.Hit(9);
        Assert.Equal(1, Scene.CrashFeedback.Plays);
        Scene.Hit(3);
        Assert.Equal(1, Scene.CrashFeedback.Plays);
        // The Hit(9) plays crash feedback without posting a Crash event, and the Hit(3) adds
        // neither.
        Assert.Empty(Scene.Crash.Posts);

        Scene.Sphere.linearVelocity += new Vector3(0, 0, 5);
        Scene.Hit(6);
        Assert.Equal(1, Scene.CrashFeedback.Plays);
        // After speeding up by 5 along z, the Hit(6) gives neither feedback nor a Crash post.
        Assert.Empty(Scene.Crash.Posts);
    }

    [Fact]
    public void Empty_ability_slot_is_skipped()
    {
        // With the second slot empty, no drift component is attached, yet the jump in the other
        // slot is still bound.
        CarScene.Set(Scene.Starter, "ability2", null);
        Scene.Wait(0.1f);
        Input.SetAxis("Horizontal", 1);
        Tap("Special2");
        Tap("Special1");
        Assert.Null(Body.GetComponent<CarDrift>());
        Assert.Single(Scene.Jump.e_jumpChargeStart.Posts);
    }
}
