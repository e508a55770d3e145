/*
 * Posts Wwise events on this GameObject. The motor starts on Start and stops on OnDestroy or
 * StopDriving, the honk plays on demand, and SetSpeedRTPC feeds speed to an RTPC. The events are
 * null-checked, but the RTPC is not.
 */
using AK.Wwise;
using UnityEngine;

public class CarAudioManager : MonoBehaviour
{
    [SerializeField]
    private AK.Wwise.Event e_playHonk;
    [SerializeField]
    private AK.Wwise.Event e_startMotor;
    [SerializeField]
    private AK.Wwise.Event e_stopMotor;
    [SerializeField]
    private AK.Wwise.RTPC e_speedRTPC;
    
    void Start()
    {
        e_startMotor?.Post(gameObject);
    }
    void OnDestroy()
    {
        e_stopMotor?.Post(gameObject);
    }
    public void PlayHonk()
    {
        e_playHonk?.Post(gameObject);
    }
    public void StopDriving()
    {
        e_stopMotor?.Post(gameObject);
    }

    public void SetSpeedRTPC(float speed)
    {
        e_speedRTPC.SetValue(gameObject, speed);
    }
}
