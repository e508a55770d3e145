/*
 * Drives a UI slider through one boost cycle. The slider fills from 0 toward 1 over the boost
 * duration, and then a second coroutine drains it from 1 toward 0 over the cooldown. Calling
 * ActivateBoost while a cycle is running starts another chain that writes the same slider.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.UI;

public class BoostSliderController : MonoBehaviour
{
    [SerializeField]
    Slider _slider;
    [SerializeField]
    MMF_Player _canvasToggler;
    void Start()
    {
        _canvasToggler.PlayFeedbacks();
    }
    public void ActivateBoost(float duration, float cooldown)
    {
        StartCoroutine(BoostDrainRoutine(duration, cooldown));
    }
    IEnumerator BoostDrainRoutine(float duration, float cooldown)
    {
        float timer = 0;
        while (timer < duration)
        {
            _slider.value = timer / duration;
            timer += Time.deltaTime;
            yield return null;
        }
        StartCoroutine(CooldownRoutine(cooldown));
    }
    IEnumerator CooldownRoutine(float cooldown)
    {
        float timer = 0;
        while (timer < cooldown)
        {
            _slider.value = 1 - timer / cooldown;
            timer += Time.deltaTime;
            yield return null;
        }
    }
}
