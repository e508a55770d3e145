/*
 * Charge-and-release jump. Pressing while grounded and off cooldown starts charging, Update raises
 * the charge along the data's curve, and releasing or reaching _maxChargeTime triggers the jump.
 * The jump fires only if the car is still grounded; otherwise the charge is dropped with a cancel
 * event and no cooldown starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarJump : MonoBehaviour, ICarAbility
{
    [Header("Settings")]
    SO_Jump data;
    [SerializeField]
    bool _onCooldown;
    [SerializeField]
    bool _charging;
    [SerializeField]
    float _currentChargeTime;
    [SerializeField]
    float _currentCharge;

    CarController _carController;
    Rigidbody rb;


    public void SetUp(Rigidbody carBody, SO_Jump pData)
    {

        rb = carBody;
        _carController = carBody.transform.parent.GetComponentInChildren<CarController>();
        data = pData;
    }
    public void CancelAbility()
    {
        if (_charging && !_onCooldown)
        {
            ApplyJump();
        }

    }

    public void StartAbility()
    {
        if (!_onCooldown && !_charging && _carController.Grounded)
        {
            Debug.Log("Starting jump charge");
            _charging = true;
            data.e_jumpChargeStart?.Post(gameObject);
        }

    }

    void Update()
    {
        if (_charging)
        {
            _currentChargeTime += Time.deltaTime;
            // The curve input is the charge time as a 0..1 fraction of _maxChargeTime.
            _currentCharge = Mathf.Lerp(data._minChargeStrength, data._maxChargeStrength,
            data._chargeCurve.Evaluate(_currentChargeTime / data._maxChargeTime));

            // Hitting the maximum jumps at once, so the later release finds _charging false and
            // does nothing.
            if (_currentChargeTime >= data._maxChargeTime)
            {
                Debug.Log("Max jump charge reached");
                ApplyJump();
            }

        }
    }

    void ApplyJump()
    {
        if (!_carController.Grounded)
        {
            data.e_jumpCanceled?.Post(gameObject);
            _currentCharge = 0;
            _currentChargeTime = 0;
            _charging = false;
            return;
        }
        Debug.Log("Applying jump");
        data.e_jumpPerformed?.Post(gameObject);
        // Impulse times mass is a velocity change: a charge of 5 with a mod of 20, divided by 4,
        // gives 25 units per second upward.
        rb.AddForce(Vector3.up * _currentCharge * data._jumpStrengthMod * rb.mass / 4, ForceMode.Impulse);
        _currentCharge = 0;
        _currentChargeTime = 0;
        _charging = false;
        StartCoroutine(CooldownRoutine());
    }

    IEnumerator CooldownRoutine()
    {
        _onCooldown = true;
        yield return new WaitForSeconds(data._cooldownTime);

        _onCooldown = false;


    }

}
