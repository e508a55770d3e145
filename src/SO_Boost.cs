/*
 * Boost asset holding tuning numbers and Wwise events; Attach adds a CarBoost to the car object
 * and hands it this asset and the body.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "New Ability", menuName = "Abilites/Boost")]
public class SO_Boost : SO_CarAbility
{

    public float InitialBoost = 15;
    public float ContinousBoostStrength = 10;
    public float ContinousBoostDuration = 5;
    public float CooldownAfterBoost = 10;
    public AK.Wwise.Event e_startBoost;
    public AK.Wwise.Event e_endBoost;
    public override ICarAbility Attach(GameObject car, Rigidbody rb)
    {
        var boost = car.AddComponent<CarBoost>();
        boost.SetUp(rb, this);
        return boost;
    }
}
