/*
 * Drives the character Animator from player state. Start sets speed factors from the jump and
 * carry timings. SetAnimState maps each AnimState to Animator bool parameters or a trigger. When
 * no player is assigned, it falls back to PlayerController.Instance.
 */
using UnityEngine;

public class AnimController : MonoBehaviour {
	public PlayerController player;
	public Animator animator;

	private void Awake () {
		if (animator == null) {
			animator = GetComponentInChildren<Animator> ();
		}
	}

	private void Start () {
		if (player == null) {
			player = PlayerController.Instance;
		}
		SetAnimTime ();
		SetAnimState(AnimState.Idle);
	}

	private void SetAnimTime () {
		// Each factor is a reciprocal; for example, jumpTimeToApex 0.4 gives 2.5. Jump and fall
		// share the same value.
		animator.SetFloat ("JumpFactor", 1 / player.jumpTimeToApex);
		animator.SetFloat ("FallFactor", 1 / player.jumpTimeToApex);
		animator.SetFloat("CarryFactor", 1 / Carryable.carryTime);
	}

	public void SetAnimState (AnimState animState) {
		// None and Drop change no parameter. Walk leaves Fall as it is, and Fall also sets Jump to
		// true.
		if (animState == AnimState.None) {
			return;
		}
		switch (animState) {
			case AnimState.Idle :
				animator.SetBool ("Walk", false);
				animator.SetBool ("Jump", false);
				animator.SetBool ("Fall", false);
				break;
			case AnimState.Walk :
				animator.SetBool ("Walk", true);
				animator.SetBool ("Jump", false);
				break;
			case AnimState.Jump :
				animator.SetBool ("Jump", true);
				animator.SetBool ("Fall", false);
				break;
			case AnimState.Fall :
				animator.SetBool ("Jump", true);
				animator.SetBool ("Fall", true);
				break;
			case AnimState.Carry :
				animator.SetTrigger("Carry");
				break;
			case AnimState.Drop :
				break;
		}
	}
}
