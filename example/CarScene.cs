/*
 * Builds a car rig under one root object, adds the game's components and fills their private
 * serialized fields by reflection, then exposes the pieces so a driving loop can step frames and
 * read results. The constructor clears the host first, so each new scene starts at time zero with
 * an empty player loop and no held input. Wait advances time through the host, Hit delivers a
 * collision to the sphere's components, and AntennaSway and FlatSpeed measure horizontal motion
 * only.
 */
using System.Collections.Generic;
using System.Reflection;
using AK.Wwise;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the game: builds the scene and sets each script's serialized fields as the
/// inspector would. The scripts wake on the first frame.
/// </summary>
public class CarScene
{
    /// <summary>
    /// Everything below hangs under this root except the LevelManager and CarStarter objects, so
    /// destroying the root removes the car, trails, feedback players, antennas and rope points
    /// together.
    /// </summary>
    public readonly GameObject Root = new("Car");
    public readonly LevelManager Level;
    public readonly Rigidbody Sphere;
    public readonly CarController Car;
    public readonly CarAudioManager Audio;
    public readonly CarStarter Starter;
    public readonly Slider Gauge;
    public readonly List<TrailRenderer> Trails;
    public readonly MMF_Player SpeedLinesOn, SpeedLinesOff, DriftStartFeedback, CrashFeedback;
    public readonly Event MotorStart = new("Play_Motor_Start"), MotorStop = new("Stop_Motor"), Honk = new("Play_Honk");
    public readonly Event Crash = new("Play_Wall_Crash");
    public readonly RTPC Speed = new("Car_Speed"), CrashSpeed = new("Crash_Speed");
    public readonly SO_Jump Jump = new();
    public readonly SO_Drift Drift = new();
    public readonly SO_Boost Boost = new();
    public readonly Transform RopeRoot;
    public readonly List<Transform> AntennaSegments = new(), RopePoints = new();
    /// <summary>
    /// The top segment's local position at build time, (0, 0.75, 0), which AntennaSway measures
    /// from.
    /// </summary>
    readonly Vector3 _antennaTopStart;

    public CarScene()
    {
        // Has to come before any AddComponent: Clear drops the last scene's behaviours, bodies and
        // routines, resets time and input, and components added after it register with the fresh
        // loop.
        Host.Clear();
        Level = new GameObject("LevelManager").AddComponent<LevelManager>();
        // Away from the origin, so nothing works only there.
        Root.transform.position = new Vector3(20, 0, 30);

        Sphere = Child(Root, "Sphere", new Vector3(0, 0.5f, 0)).AddComponent<Rigidbody>();
        // The scene must give the ground friction: 3 gives a top speed of about accel / 3 = 15.
        Sphere.linearDamping = 3;
        Sphere.gameObject.AddComponent<SphereCollider>();
        var collisionAudio = Sphere.gameObject.AddComponent<CollisionAudioManager>();
        CrashFeedback = Player(Sphere.gameObject, "CrashFeedback");
        Set(collisionAudio, "e_wallCrash", Crash);
        Set(collisionAudio, "e_crashRTPC", CrashSpeed);
        Set(collisionAudio, "_crashFeedback", CrashFeedback);

        var body = Child(Root, "Body", new Vector3(0, 0.5f, 0));
        Car = body.AddComponent<CarController>();
        Set(Car, "_model", Child(body, "Model", Vector3.zero).transform);
        Set(Car, "_meshNormal", Child(body, "Normal", Vector3.zero).transform);
        Set(Car, "_rigidbody", Sphere);
        // The ground lies on layer 0, which the probe must see.
        Set(Car, "layerMask", (LayerMask)1);
        Audio = body.AddComponent<CarAudioManager>();
        Set(Audio, "e_startMotor", MotorStart);
        Set(Audio, "e_stopMotor", MotorStop);
        Set(Audio, "e_playHonk", Honk);
        Set(Audio, "e_speedRTPC", Speed);
        var inputs = body.AddComponent<AbilityInputManager>();
        var feedback = body.AddComponent<FeedbackManager>();
        // The assignment inside the call stores the player in the public field and hands the same
        // object to FeedbackManager, so its Plays count shows what the manager triggered.
        Set(feedback, "_speedLinesOn", SpeedLinesOn = Player(body, "SpeedLinesOn"));
        Set(feedback, "_speedLinesOff", SpeedLinesOff = Player(body, "SpeedLinesOff"));
        Set(feedback, "_driftStart", DriftStartFeedback = Player(body, "DriftStartFeedback"));
        Trails = new List<TrailRenderer>
        {
            Child(body, "TrailLeft", Vector3.zero).AddComponent<TrailRenderer>(),
            Child(body, "TrailRight", Vector3.zero).AddComponent<TrailRenderer>(),
        };
        // DriftLineController gets the very list held in Trails, so both see the same two
        // renderers.
        Set(body.AddComponent<DriftLineController>(), "_trails", Trails);

        var gauge = Child(Root, "BoostGauge", Vector3.zero).AddComponent<BoostSliderController>();
        Set(gauge, "_slider", Gauge = Child(gauge.gameObject, "BoostSlider", Vector3.zero).AddComponent<Slider>());
        Set(gauge, "_canvasToggler", Player(gauge.gameObject, "CanvasToggler"));

        var antenna = Child(body, "Antenna", new Vector3(0.4f, 0.5f, -0.5f));
        for (int i = 1; i <= 3; i++)
        {
            AntennaSegments.Add(Child(antenna, "Segment" + i, new Vector3(0, 0.25f * i, 0)).transform);
        }
        _antennaTopStart = AntennaSegments[^1].localPosition;
        var sway = antenna.AddComponent<AntennaController>();
        Set(sway, "_root", antenna.transform);
        Set(sway, "_antennas", AntennaSegments);

        var rope = Child(body, "RopeAntenna", new Vector3(-0.4f, 0.5f, -0.5f));
        RopeRoot = Child(rope, "RopeRoot", Vector3.zero).transform;
        // The points start at heights 1, 1.3 and 1.6 over the root at the rope antenna's x and z;
        // the last one is the tip that Program reports.
        for (int i = 0; i < 3; i++)
        {
            // Under the car's root, not the moving body, so only the simulation moves them.
            RopePoints.Add(Child(Root, "RopePoint" + i, new Vector3(-0.4f, 1 + 0.3f * i, -0.5f)).transform);
        }
        var verlet = rope.AddComponent<AntennaVerlet>();
        Set(verlet, "_points", RopePoints);
        Set(verlet, "_rootPoint", RopeRoot);

        // A linear charge curve from 0 to 1.
        Jump._chargeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Jump.e_jumpChargeStart = new Event("Play_Jump_Charge");
        Jump.e_jumpPerformed = new Event("Play_Jump");
        Jump.e_jumpCanceled = new Event("Play_Jump_Cancel");
        Drift.e_DriftStart = new Event("Play_Drift_Start");
        Drift.e_DriftBoost = new Event("Play_Drift_Boost");
        Drift.e_DriftCancel = new Event("Play_Drift_Cancel");
        Drift.rtpc_BoostStrength = new RTPC("Drift_Boost_Strength");
        Boost.e_startBoost = new Event("Play_Boost_Start");
        Boost.e_endBoost = new Event("Play_Boost_End");

        // CarStarter lives outside Root, so destroying the root leaves it and the LevelManager in
        // the loop.
        Starter = new GameObject("CarStarter").AddComponent<CarStarter>();
        Set(Starter, "carObject", inputs);
        Set(Starter, "carBody", Sphere);
        Set(Starter, "ability1", Jump);
        Set(Starter, "ability2", Drift);
        Set(Starter, "ability3", Boost);
        Set(Starter, "_setupOnStart", true);
    }

    /// <summary>
    /// How far the swaying antenna's top segment has moved sideways from where it started.
    /// </summary>
    public float AntennaSway => Vector3.Scale(AntennaSegments[^1].localPosition - _antennaTopStart, new Vector3(1, 0, 1)).magnitude;

    /// <summary>
    /// The sphere's speed with its vertical part dropped: a velocity of (3, 4, 4) reads 5, ignoring
    /// the 4 upward.
    /// </summary>
    public float FlatSpeed => Vector3.Scale(Sphere.linearVelocity, new Vector3(1, 0, 1)).magnitude;

    /// <summary>
    /// Runs frames of 1/60 s for that many seconds.
    /// </summary>
    public void Wait(float seconds)
    {
        // Frames are seconds × 60 rounded to the nearest whole, so 0.5 s runs 30 frames, 0.01 s
        // runs one, and 0.008 s or any negative time runs none.
        for (int frame = 0; frame < (int)System.Math.Round(seconds * 60); frame++)
        {
            // Each 1/60 s frame adds to the host's fixed-step debt of 0.02 s, so six frames run
            // five FixedUpdate and physics steps.
            Host.Step(1f / 60);
        }
    }

    /// <summary>
    /// Reports a collision with an object on that layer, as Unity's physics would.
    /// </summary>
    public void Hit(int layer)
    {
        // The obstacle is a new, unparented object that carries only the layer; every sphere
        // component with an OnCollisionEnter method receives it.
        Sphere.gameObject.SendMessage("OnCollisionEnter", new Collision(new GameObject("Obstacle") { layer = layer }));
    }

    /// <summary>
    /// Sets a serialized field as the inspector does.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        // The field is looked up on the target's runtime type, so a private field on a base class
        // is not found; a missing name makes GetField return null and SetValue throw
        // NullReferenceException, and a value of the wrong type throws ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Parents before placing, so localPosition is relative to the parent; SetParent keeps the
    /// fresh object's origin pose, which the next line replaces.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = localPosition;
        return child;
    }

    static MMF_Player Player(GameObject parent, string effect)
    {
        return Child(parent, effect, Vector3.zero).AddComponent<MMF_Player>();
    }
}
