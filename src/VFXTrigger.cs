/*
 * Plays a list of particle units, each after its own delay, and stops all of them at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OrthoIso;
using DG.Tweening;

public class VFXTrigger : MonoBehaviour
{
    public List<VFXUnit> units;

    public void InitVFXTrigger()
    {
    }

    public void PlayEffect()
    {
        foreach (var unit in units)
        {
            // Each unit gets its own coroutine, so the delays run side by side and each is counted
            // from this call.
            StartCoroutine(StartParticleDelayed(unit));
        }
    }

    public void StopEffect()
    {
        foreach (var unit in units)
        {
            unit.StopEffect();
        }
    }

    IEnumerator StartParticleDelayed(VFXUnit unit)
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds the delay.
        yield return new WaitForSeconds(unit.delayTime);
        unit.PlayEffect();
    }
}
