/*
 * Jump tuning asset whose Attach adds a wired CarJump. _chargeCurve is sampled on a 0..1 fraction
 * of _maxChargeTime, and its value blends from minimum to maximum strength.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "New Ability", menuName = "Abilites/Jump")]
public class SO_Jump : SO_CarAbility
{
    public AnimationCurve _chargeCurve;
    public float _maxChargeTime = 1;
    public float _minChargeStrength = 1;
    public float _maxChargeStrength = 5;
    public float _jumpStrengthMod = 20;
    public float _cooldownTime = 10;
    public AK.Wwise.Event e_jumpChargeStart;
    public AK.Wwise.Event e_jumpPerformed;
    public AK.Wwise.Event e_jumpCanceled;
    public override ICarAbility Attach(GameObject car, Rigidbody rb)
    {
        var jump = car.AddComponent<CarJump>();
        jump.SetUp(rb, this);
        return jump;
    }


}
