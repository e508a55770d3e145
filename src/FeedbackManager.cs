using MoreMountains.Feedbacks;
using UnityEngine;

/// <summary>
/// Plays the car's Feel feedbacks; the speed lines stay on while any boost provides them.
/// </summary>
public class FeedbackManager : MonoBehaviour
{
    [SerializeField]
    MMF_Player _speedLinesOn;
    [SerializeField]
    MMF_Player _speedLinesOff;
    [SerializeField]
    MMF_Player _driftStart;
    int _speedLineProviders;

    public void ProvideSpeedLines()
    {
        // The boost and the drift boost can overlap, so only the first provider turns them on.
        if (_speedLineProviders++ == 0) _speedLinesOn.PlayFeedbacks();
    }
    public void UnProvideSpeedLines()
    {
        if (--_speedLineProviders == 0) _speedLinesOff.PlayFeedbacks();
    }
    public void DriftStart()
    {
        _driftStart.PlayFeedbacks();
    }
}
