/*
 * Fans appear and disappear requests out to every AppearParticleUnit found among its children, so
 * a group of units acts as one AppearEffect. Only the first unit gets the caller's completion
 * callback and the rest get null, so the callback fires at most once, timed by that unit.
 * SetDisappear passes its flag to every unit.
 */
using System;
using UnityEngine;

public class AppearParticle : AppearEffect
{
    [SerializeField] private AppearParticleUnit[] units;

    private void Awake()
    {
        // GetComponentsInChildren also finds a unit on this object itself; if none are found,
        // ActivateEffect and DeactivateEffect never call onComplete.
        units = GetComponentsInChildren<AppearParticleUnit>();
    }

    #region Appear
    public override void ActivateEffect(Action onComplete)
    {
        bool first = true;
        foreach (AppearParticleUnit unit in units)
        {
            if (first == true)
            {
                unit.ActivateEffect(onComplete);
                first = false;
            }
            else
            {
                unit.ActivateEffect(null);
            }
        }
    }

    public override void DeactivateEffect(Action onComplete)
    {
        bool first = true;
        foreach (AppearParticleUnit unit in units)
        {
            if (first == true)
            {
                unit.DeactivateEffect(onComplete);
                first = false;
            }
            else
            {
                unit.DeactivateEffect(null);
            }
        }
    }

    public override void SetDisappear(bool isDisappear)
    {
        foreach (AppearParticleUnit unit in units)
        {
            unit.SetDisappear(isDisappear);
        }
    }
    #endregion Appear
}
