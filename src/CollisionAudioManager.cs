using UnityEngine;
using AK.Wwise;
using MoreMountains.Feedbacks;

public class CollisionAudioManager : MonoBehaviour
{
    /// <summary>
    /// Slot in speedLastFrames that the next LateUpdate overwrites; it wraps to 0 after the last
    /// slot.
    /// </summary>
    private int captureIndex = 0;
    [SerializeField]
    private AK.Wwise.Event e_wallCrash;
    [SerializeField]
    private RTPC e_crashRTPC;
    private Rigidbody rb;
    [SerializeField] private float _crashDiffThreshold = 2f;
    [SerializeField]
    MMF_Player _crashFeedback;


    /// <summary>
    /// Ring of the last three horizontal speeds; it starts at zeros, so early averages count those
    /// zeros.
    /// </summary>
    private float[] speedLastFrames = new float[3];

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void LateUpdate()
    {
        // Horizontal speed only, as y is zeroed: a velocity of (3, 5, 4) gives 5.
        speedLastFrames[captureIndex] = Vector3.Scale(rb.linearVelocity, new Vector3(1, 0, 1)).magnitude;
        captureIndex++;
        if (captureIndex >= speedLastFrames.Length)
        {
            captureIndex = 0;
        }
    }

    private float AverageVelocityOfPastFrames()
    {
        float tempAvg = 0;
        foreach (float value in speedLastFrames)
        {
            tempAvg += value;
        }
        // Plain mean over all three slots, whether filled yet or not.
        return tempAvg / speedLastFrames.Length;
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == 6)
        {
            TryPlayCrash();
        }
        if (collision.gameObject.layer == 6 || collision.gameObject.layer == 9)  //If it collides with a wall (6) or a vehicle (9)
        {
            // This passes when the current speed is below the recent average, or above it by at
            // most the threshold: with an average of 10 and a current speed of 4, 4 - 10 = -6 ≤ 2.
            if (Vector3.Scale(rb.linearVelocity, new Vector3(1, 0, 1)).magnitude - AverageVelocityOfPastFrames() <= _crashDiffThreshold)//If the difference between the average velocity and the current is less than a threshold
            {
                _crashFeedback.PlayFeedbacks();
            }
        }
    }
    private void TryPlayCrash()
    {
        Debug.Log("Crash diff" + (AverageVelocityOfPastFrames() - Vector3.Scale(rb.linearVelocity, new Vector3(1, 0, 1)).magnitude).ToString());
        if (Vector3.Scale(rb.linearVelocity, new Vector3(1, 0, 1)).magnitude - AverageVelocityOfPastFrames() <= _crashDiffThreshold)
        {
            Debug.Log("Posting crash sound");
            // The RTPC is set to the pre-impact average before posting.
            e_crashRTPC.SetValue(this.gameObject, AverageVelocityOfPastFrames());
            e_wallCrash?.Post(this.gameObject);
        }
    }
}
