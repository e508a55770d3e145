using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tyres' trails, drawn while the car drifts.
/// </summary>
public class DriftLineController : MonoBehaviour
{
    [SerializeField]
    List<TrailRenderer> _trails;

    public void SetDrift(bool drifting)
    {
        foreach (var trail in _trails)
        {
            trail.emitting = drifting;
        }
    }
}
