/*
 * Wraps the ParticleSystem on the same object and holds the delay that VFXTrigger waits before
 * calling PlayEffect.
 */
using UnityEngine;
using OrthoIso;
using DG.Tweening;
using UnityEngine.ParticleSystemJobs;

/// <summary>
/// RequireComponent makes sure the ParticleSystem exists, so the lookup in Awake finds one.
/// </summary>
[RequireComponent (typeof(ParticleSystem))]
public class VFXUnit : MonoBehaviour
{
    public float delayTime;
    public ParticleSystem m_particle;

    void Awake()
    {
        // Replaces any reference set in the inspector with this object's own ParticleSystem.
        m_particle = GetComponent<ParticleSystem>();
    }

    public void PlayEffect()
    {
        m_particle.Play();
    }

    public void StopEffect()
    {
        m_particle.Stop();
    }

    public void PauseEffect()
    {
        m_particle.Pause();
    }

    private void OnParticleSystemStopped()
    {
    }
}
