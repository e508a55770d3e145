/*
 * Drift tuning asset whose Attach adds a CarDrift and passes it this data and the body.
 * MinDriftVelocity is the flat speed below which a drift ends, and the boost values scale with
 * charge up to MaxDriftCharge.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "New Ability", menuName = "Abilites/Drift")]
public class SO_Drift : SO_CarAbility
{
    public float MinDriftVelocity = 10;
    public float DriftBoostPower = 120;
    public float DriftBoostDuration = 3;
    public float DriftBoostThreshold = 2;
    public float MaxDriftCharge = 5;
    public float DriftSteerPower = 35;
    public float DriftManipulationStrength = 10;
    public float DriftEnginePower = 90;
    public AK.Wwise.Event e_DriftStart;
    public AK.Wwise.Event e_DriftBoost;
    public AK.Wwise.Event e_DriftCancel;
    public AK.Wwise.RTPC rtpc_BoostStrength;
    public override ICarAbility Attach(GameObject car, Rigidbody rb)
    {
        var drift = car.AddComponent<CarDrift>();
        drift.SetUp(rb, this);
        return drift;
    }

}
