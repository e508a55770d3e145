/*
 * Boost ability. When neither a boost nor a cooldown is running, StartAbility gives the body one
 * forward impulse and then pushes it forward every frame for ContinousBoostDuration seconds. The
 * boost slider is started with the same duration and cooldown. After the push ends,
 * RemainingCooldown counts down from CooldownAfterBoost, and only then can the next boost start.
 * CancelAbility is empty, so releasing the button does not cut a boost short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarBoost : MonoBehaviour, ICarAbility
{
    SO_Boost data;
    Rigidbody rb;
    CarController _carController;
    FeedbackManager _feedbackManager;
    BoostSliderController _boostSliderManager;
    public float RemainingCooldown { get; private set; }
    bool _onCooldown;
    bool _boostActive;
    public void SetUp(Rigidbody carBody, SO_Boost pData)
    {
        rb = carBody;
        _carController = carBody.transform.parent.GetComponentInChildren<CarController>();
        _feedbackManager = carBody.transform.parent.GetComponentInChildren<FeedbackManager>();
        _boostSliderManager = carBody.transform.parent.GetComponentInChildren<BoostSliderController>();
        data = pData;

    }
    public void CancelAbility()
    {
    }

    public void StartAbility()
    {
        if (!_onCooldown && !_boostActive)
        {
            Debug.Log("Applying boost");
            ApplyBoost();

        }
    }
    void ApplyBoost()
    {
        StartCoroutine(BoostRoutine());
        _boostSliderManager.ActivateBoost(data.ContinousBoostDuration, data.CooldownAfterBoost);
    }

    IEnumerator BoostRoutine()
    {
        _feedbackManager.ProvideSpeedLines();
        data.e_startBoost?.Post(gameObject);
        _boostActive = true;
        // Multiplying by mass turns the impulse into a velocity change along the controller's
        // forward: the default 15 adds 15 units per second at any mass.
        rb.AddForce(_carController.transform.forward.normalized * data.InitialBoost * rb.mass, ForceMode.Impulse);

        float boostedTime = 0;
        // Runs once per rendered frame while each push counts as one physics step, so it is
        // scaled by the frame's share of a step to give the same total at any frame rate.
        while (boostedTime < data.ContinousBoostDuration)
        {
            // The continuous push follows the mesh's facing, while the impulse follows the
            // controller's forward.
            rb.AddForce(_carController.MeshTransform().transform.forward.normalized * data.ContinousBoostStrength * Time.deltaTime / Time.fixedDeltaTime, ForceMode.Acceleration);
            boostedTime += Time.deltaTime;
            yield return null;
        }
        _boostActive = false;
        _onCooldown = true;
        data.e_endBoost?.Post(gameObject);

        _feedbackManager.UnProvideSpeedLines();

        StartCoroutine(CooldownRoutine());
    }
    IEnumerator CooldownRoutine()
    {
        RemainingCooldown = data.CooldownAfterBoost;
        // Counts down by frame time, so RemainingCooldown can finish slightly below zero.
        while (RemainingCooldown > 0)
        {
            RemainingCooldown -= Time.deltaTime;
            yield return null;
        }

        _onCooldown = false;
        Debug.Log("Boost ready");

    }
}
