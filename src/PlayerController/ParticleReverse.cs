/*
 * Plays a child particle system forward or backward by re-simulating it to a tracked time every
 * frame, and shows this object's mesh when the run reaches time zero. simulationTime starts at the
 * particle duration. A scale of +1 (ActivateEffect) counts it down toward 0, and a scale of -1
 * (DeactivateEffect) counts it back up toward duration. Update stops at either bound and runs the
 * stored callback. Awake must run before DeactivateEffect or StartParticle, because those methods
 * use the renderer that Awake fetches.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 控制种子粒子特效的
/// </summary>
public class ParticleReverse : MonoBehaviour {
	public float simulationSpeedScale = 1f;
	private ParticleSystem particle;
	private MeshRenderer meshRenderer;
	private Action m_activateOnComplete;
	private Action m_deactivateOnComplete;
	private float simulationTime;
	private float duration;
	private bool particleRunning;

	private void Initialize () {
		particle = GetComponentInChildren<ParticleSystem> (false);
		// Starting at the full duration gives an activation run the whole span to count down to 0.
		duration = particle.main.duration;

		simulationTime = duration;
	}

	private void Awake () {
		if (particle == null) {
			Initialize ();
		}
		// Particles are emitted from the triangles of this object's mesh, while the mesh itself
		// stays hidden until Appear.
		var shape = particle.shape;
		shape.shapeType = ParticleSystemShapeType.Mesh;
		shape.meshShapeType = ParticleSystemMeshShapeType.Triangle;
		shape.mesh = GetComponent<MeshFilter> ().sharedMesh;

		meshRenderer = GetComponent<MeshRenderer> ();
		meshRenderer.enabled = false;
	}

	/// <summary>
	/// 种子开长出盆栽
	/// </summary>
	/// <param name="activateAction">Activate action.</param>
	public void ActivateEffect (Action activateAction) {
		m_activateOnComplete = activateAction;
		// A time of exactly 0 means activation has already finished, so the callback runs at once
		// and no run starts.
		if (simulationTime == 0f) {
			activateAction?.Invoke ();
			return;
		}
		particleRunning = true;
		simulationSpeedScale = 1f;
	}

	/// <summary>
	/// 盆栽消失
	/// </summary>
	/// <param name="deactivateAction">Deactivate action.</param>
	public void DeactivateEffect (Action deactivateAction) {
		m_deactivateOnComplete = deactivateAction;
		// A time of exactly duration means the effect is already fully deactivated, so the
		// callback runs at once.
		if (simulationTime == duration) {
			deactivateAction?.Invoke ();
			return;
		}
		particleRunning = true;
		simulationSpeedScale = -1f;
		meshRenderer.enabled = false;
	}

	public void StartParticle () {
		particleRunning = true;
		// A direction is chosen only when resting on a bound; a call in mid-run keeps the current
		// scale.
		if (simulationTime == duration) {
			simulationSpeedScale = 1;
		} else if (simulationTime == 0) {
			simulationSpeedScale = -1;
			meshRenderer.enabled = false;
		}
	}

	public void InvertParticle () {
		// Flips the direction of a run in progress.
		simulationSpeedScale = simulationSpeedScale * -1;
	}

	private void Update () {
		if (!particleRunning) {
			return;
		}
		// The system is cleared and simulated from scratch to simulationTime instead of being
		// advanced, which lets time run backwards. Auto seeding is switched off so each
		// re-simulation produces the same particles, and the setting is restored afterwards.
		particle.Stop (true, ParticleSystemStopBehavior.StopEmittingAndClear);
		bool autoRandomSeed = particle.useAutoRandomSeed;
		particle.useAutoRandomSeed = false;
		particle.Play (false);
		var deltaTime = particle.main.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
		// Example: with deltaTime 0.02, simulationSpeed 1 and scale +1, the time drops by 0.02 per
		// frame, so a duration of 2 takes 100 frames to reach 0.
		simulationTime -= deltaTime * particle.main.simulationSpeed * simulationSpeedScale;
		var time = simulationTime;
		particle.Simulate (time, false, false, true);
		particle.useAutoRandomSeed = autoRandomSeed;

		// Past either bound the run ends and the time snaps to exactly 0 or duration, which the
		// equality checks in ActivateEffect, DeactivateEffect and StartParticle depend on.
		if (time < 0f || time > duration) {
			particle.Play (false);
			particle.Stop (false, ParticleSystemStopBehavior.StopEmittingAndClear);
			particleRunning = false;
			if (time < 0f) {
				simulationTime = 0f;
			}
			if (time > duration) {
				simulationTime = duration;
			}
		}
		// The 0.01 margin shows the mesh just before exact zero. The activate callback is cleared
		// after it runs once.
		if (time < 0.01f) {
			Appear ();
			if (m_activateOnComplete != null) {
				m_activateOnComplete ();
				m_activateOnComplete = null;
			}
		}
		// The deactivate callback is not cleared here.
		if (time >= duration && m_deactivateOnComplete != null) {
			m_deactivateOnComplete ();
		}
	}

	private void Appear () {
		meshRenderer.enabled = true;
	}
}
