/*
 * Drift ability. Holding the button arms a drift that begins once the car is grounded with
 * steering input. While the drift lasts, it takes steering and drive from CarController and pushes
 * the body along the average of its velocity and facing. Charge builds each frame. Releasing ends
 * the drift, and a charge above DriftBoostThreshold turns into a temporary acceleration boost.
 * Leaving the ground or dropping below MinDriftVelocity ends the drift with no boost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarDrift : MonoBehaviour, ICarAbility
{

    SO_Drift data;
    Rigidbody rb;
    CarController _carController;
    bool _drifting;
    float _driftCharge;
    int _driftDirection;
    bool _tryDrift;
    FeedbackManager _feedbackManager;
    DriftLineController _driftLines;
    public void SetUp(Rigidbody carBody, SO_Drift pData)
    {
        rb = carBody;
        _carController = carBody.transform.parent.GetComponentInChildren<CarController>();
        _feedbackManager = carBody.transform.parent.GetComponentInChildren<FeedbackManager>();
        _driftLines = carBody.transform.parent.GetComponentInChildren<DriftLineController>();
        data = pData;
    }
    public void CancelAbility()
    {
        _tryDrift = false;
        if (_drifting)
        {
            _drifting = false;
            _driftDirection = 0;
            if (_driftCharge > data.DriftBoostThreshold)
            {
                data.e_DriftBoost?.Post(gameObject);
                Debug.Log("<color=yellow>DRIFT BOOOOOOST</color>");
                StartCoroutine(BoostRoutine(_driftCharge));
            }
            else
            {
                data.e_DriftCancel?.Post(gameObject);
            }
            _driftCharge = 0;
            _carController.HasControl = true;
            _carController.CanSteer = true;
        }
    }

    public void StartAbility()
    {
        // Arming through _tryDrift lets a press made in the air or without steering start the
        // drift later, because Update retries while the button is held.
        if (!_tryDrift && !_drifting) _tryDrift = true;

        if (!_drifting)
        {
            if (Input.GetAxisRaw("Horizontal") != 0 && _carController.Grounded)
            {
                data.e_DriftStart?.Post(gameObject);
                Debug.Log("Starting drift");
                _driftDirection = Input.GetAxisRaw("Horizontal") > 0 ? 1 : -1;
                _drifting = true;
                _feedbackManager.DriftStart();
                _carController.HasControl = false;
                _carController.CanSteer = false;
            }
        }
    }
    void Update()
    {
        _driftLines.SetDrift(_drifting);

        if (_tryDrift && !_drifting) StartAbility();

        if (!_drifting || !LevelManager.Instance.InputAllowed) return;

        if (!_carController.Grounded || FlattenVec3(rb.linearVelocity).magnitude < data.MinDriftVelocity)
        {
            // Charge is zeroed before cancelling, so losing the ground or speed never earns a
            // boost.
            _driftCharge = 0;
            CancelAbility();
            return;
        }
        var signsMatch = Mathf.Sign(Input.GetAxisRaw("Horizontal")) == Mathf.Sign(_driftDirection);
        // With zero input newInput is false, so the sign comparison has no effect.
        var newInput = Input.GetAxisRaw("Horizontal") != 0;

        var resultingSteerPower = data.DriftSteerPower;
        var chargeFactor = 1f;

        if (newInput)
        {
            if (signsMatch)
            {
                resultingSteerPower += data.DriftManipulationStrength;
                chargeFactor = 2f;
            }
            else
            {
                resultingSteerPower -= data.DriftManipulationStrength;
                chargeFactor = 0.5f;
            }
        }



        // One second of steering into the drift adds 2 charge, steering against it adds 0.5, and
        // neutral input adds 1.
        _driftCharge += Time.deltaTime * chargeFactor;
        _carController.DriftSteer(_driftDirection, resultingSteerPower);

    }
    void FixedUpdate()
    {
        var flatVelocity = FlattenVec3(rb.linearVelocity);
        var flatMeshForward = FlattenVec3(_carController.MeshTransform().forward);

        // Bisects the flat velocity and the mesh facing, so the push points between where the car
        // moves and where it faces.
        var driftDir = (flatVelocity.normalized + flatMeshForward.normalized).normalized;

        Debug.DrawLine(transform.position, transform.position + driftDir.normalized * 10f, Color.red);
        Debug.DrawLine(transform.position, transform.position + flatVelocity.normalized * 10f, Color.green);
        Debug.DrawLine(transform.position, transform.position + flatMeshForward.normalized * 10f, Color.cyan);

        if (!_drifting) return;

        rb.AddForce(driftDir * data.DriftEnginePower, ForceMode.Acceleration);


    }
    IEnumerator BoostRoutine(float charge)
    {
        // Lerp clamps the fraction, so with the defaults a charge of 2.5 gives 60 extra
        // acceleration for 1.5 seconds, and any charge above 5 gives the full values. The RTPC
        // receives the unclamped fraction.
        var resultingBoostPower = Mathf.Lerp(0, data.DriftBoostPower, charge / data.MaxDriftCharge);
        var resultingBoostDuration = Mathf.Lerp(0, data.DriftBoostDuration, charge / data.MaxDriftCharge);
        data.rtpc_BoostStrength.SetValue(gameObject, charge / data.MaxDriftCharge);
        _feedbackManager.ProvideSpeedLines();

        _carController.AlterAccelBoost(resultingBoostPower);
        yield return new WaitForSeconds(resultingBoostDuration);

        _feedbackManager.UnProvideSpeedLines();

        // Subtracting the same amount undoes only this boost, so overlapping boosts stack and
        // unwind independently.
        _carController.AlterAccelBoost(-resultingBoostPower);
    }
    Vector3 FlattenVec3(Vector3 input)
    {
        return Vector3.Scale(input, new Vector3(1, 0, 1));
    }

}
