/*
 * Plays a rewindable particle system over a mesh, then reveals the mesh, its attached particle
 * objects and a spark burst. simulationTime moves between 0 and duration: ActivateEffect drives it
 * down to 0 to appear, and DeactivateEffect drives it up to duration to disappear. Each frame
 * Update re-simulates the particle from scratch at that time, with the random seed held fixed, so
 * the same particles play forward or backward. Reaching 0 calls Appear, which shows the mesh and
 * spark and calls the activate callback once the spark's lifetime has passed. Reaching duration
 * calls the deactivate callback. SetMesh or the serialized field must supply the mesh renderer
 * before the effect or SetDisappear runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppearParticleUnit : MonoBehaviour
{
    [SerializeField] private List<ParticleSystem> m_particles = new List<ParticleSystem>();
    [SerializeField] private MeshRenderer m_meshRenderer;
    private ParticleSystem particle;
    private ParticleSystem spark;
    private Action m_activateOnComplete;
    private Action m_deactivateOnComplete;
    private float simulationTime;
    private float duration;
    public float simulationSpeedScale = 1f;

    private bool particleRunning = false;

    private void Initialize(){
        // Both children named ParticleRewind and ParticleSpark must exist, or GetComponent is
        // called on a null Find result and throws. simulationTime starts at duration, the hidden
        // end of the range.
        particle = transform.Find("ParticleRewind").GetComponent<ParticleSystem>();
        spark = transform.Find("ParticleSpark").GetComponent<ParticleSystem>();

        ParticleSystem.MainModule main = particle.main;
        // Unscaled time lets the effect run whatever Time.timeScale is, and Update picks
        // unscaledDeltaTime to match.
        main.useUnscaledTime = true;
        ParticleSystem.MainModule main2 = spark.main;
        main2.useUnscaledTime = true;
        
        duration = particle.main.duration;
        simulationTime = duration;
    }

    private void Awake()
    {
        // Awake and SetMesh both set up lazily, so whichever runs first finds the particle
        // systems.
        if (particle == null || spark == null)
        {
            Initialize();
        }

        if (m_meshRenderer)
        {
            m_meshRenderer.enabled = false;
        }

        foreach (ParticleSystem ps in m_particles)
        {
            ps.gameObject.SetActive(false);
        }
    }

    public void SetMesh(MeshRenderer meshRenderer)
    {
        if (particle == null || spark == null)
        {
            Initialize();
        }
        
        // The renderer needs a MeshFilter on the same object; lossyScale sizes the emitter shape
        // to the mesh's world size.
        var mesh = meshRenderer.GetComponent<MeshFilter>().sharedMesh;
        var scale = meshRenderer.transform.lossyScale;

        m_meshRenderer = meshRenderer;
        SetParticleMeshEmitter(particle, mesh, scale);
        SetParticleMeshEmitter(spark, mesh, scale);
    }

    public void SetOriginParticle(List<ParticleSystem> ps)
    {
        m_particles = ps;
    }

    private void SetParticleMeshEmitter(ParticleSystem _ps, Mesh mesh, Vector3 scale)
    {
        var shape = _ps.shape;
        shape.shapeType = ParticleSystemShapeType.Mesh;
        shape.meshShapeType = ParticleSystemMeshShapeType.Triangle;
        shape.mesh = mesh;
        shape.scale = scale;
    }

    public void ActivateEffect(Action action)
    {
        m_activateOnComplete = action;

        // At 0 the unit has already appeared, so the callback runs at once and no run starts.
        if (simulationTime == 0f)
        {
            action?.Invoke();
            return;
        }
        particleRunning = true;
        simulationSpeedScale = 1f;
    }

    public void DeactivateEffect(Action action)
    {
        m_deactivateOnComplete = action;
        
        // At duration the unit is already hidden, so the callback runs at once.
        if (simulationTime == duration)
        {
            action?.Invoke();
            return;
        }
        particleRunning = true;
        simulationSpeedScale = -1f;

        // The mesh hides as disappearing starts, but it only shows again at the very end of
        // appearing, in Appear.
        m_meshRenderer.enabled = false;
    }

    private void Update()
    {
        if(!particleRunning){
            return;
        }

        // Stop with clear, Play and Simulate with restart rebuild the system at simulationTime
        // each frame; turning auto seed off keeps the particles identical from frame to frame.
        particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        bool useAuto = particle.useAutoRandomSeed;
        particle.useAutoRandomSeed = false;
        particle.Play(false);

        float currentDeltaTime = particle.main.useUnscaledTime? Time.unscaledDeltaTime : Time.deltaTime;
        // A scale of 1 lowers the time (appear) and -1 raises it (disappear); for example duration
        // 2, speed 1, scale -1 and delta 0.02 move 1.5 to 1.52.
        simulationTime -= currentDeltaTime * particle.main.simulationSpeed * simulationSpeedScale;
        particle.Simulate(simulationTime, false, false, true);

        particle.useAutoRandomSeed = useAuto;

        if (simulationTime <= 0f || simulationTime >= duration)
        {
            particle.Play(false);
            particle.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            particleRunning = false;
            // An overshoot such as -0.01 clamps to 0, so the checks below see an exact end value.
            simulationTime = Mathf.Clamp(simulationTime, 0f, duration);
        }

        if (simulationTime == 0f)
        {
            Appear();
        }

        if (simulationTime >= duration && m_deactivateOnComplete != null)
        {
            m_deactivateOnComplete();
        }
    }

    private void Appear()
    {
        m_meshRenderer.enabled = true;

        foreach (var ps in m_particles)
        {
            ps.gameObject.SetActive(true);
        }

        spark.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        spark.Play();

        // Invoke calls the method by name after the spark's maximum constant start lifetime, so
        // the activate callback waits until spark particles have lived out.
        Invoke("InvokeAfterSpark", spark.main.startLifetime.constantMax);
    }

    private void InvokeAfterSpark()
    {
        if (m_activateOnComplete != null)
        {
            m_activateOnComplete();
        }
    }

    public void SetDisappear(bool isDisappear)
    {
        m_meshRenderer.enabled = isDisappear;
        foreach (ParticleSystem particle in m_particles)
        {
            particle.gameObject.SetActive(isDisappear);
        }
        // true sets the unit to the end state of an appear (visible, time 0); false sets the end
        // state of a disappear (hidden, time duration).
        simulationTime = isDisappear? 0f : duration;
    }
}
