/*
 * Moves a physics-driven player. Input events set pending move, jump and action flags, and
 * FixedUpdate turns them into rigidbody impulses and velocities, then damps and clamps horizontal
 * speed. Touching upward-facing Quads fills topSet, which decides landing and, through
 * SetCurrBlock, the block underfoot; losing every top face while descending calls Fall. Carrying
 * runs through carryState and the carryable set on contact. Update watches screen-coordinate
 * changes and death below deathY, after which Respawn places the player at the spawn point or on
 * prevBlock. View-tween and freeze events pause and resume the rigidbody.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using OrthoIso;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent (typeof (AnimController))]
[RequireComponent (typeof (Rigidbody))]
public class PlayerController : MonoBehaviour {
	private static PlayerController instance;
	/// <summary>
	/// Awake normally sets the instance; the lookup covers access before that.
	/// </summary>
	public static PlayerController Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<PlayerController> ();
			}
			return instance;
		}
	}

	public MeshRenderer mesh;
	public CapsuleCollider collider;
	new public Rigidbody rigidbody;
	public AnimController animController;
	public GameObject meshGO;
	public CameraController cameraController;
	/// <summary>
	/// topSet holds the top faces currently touched. remove is a scratch set reused by
	/// ValidateTopSet.
	/// </summary>
	public HashSet<Quad> topSet = new HashSet<Quad> ();
	private HashSet<Quad> remove = new HashSet<Quad>();

	/// <summary>
	/// These coordinates are in screen space, and only their x and y are compared in Update.
	/// </summary>
	private Vector3Int currCoord;
	private Vector3Int prevCoord;

	public bool playerActive = true;
	/// <summary>
	/// deathY is lowered in InitDeathCondition to the lowest projection y.
	/// </summary>
	public int deathY = -2;

	public float respawnTime = 0.1f;

	public float maxMoveSpeed = 1.5f;
	public float dampFactor = 0.5f;
	public float maxJumpingMoveSpeed = 0.5f;

	public float jumpHeight = 1.3f;
	public float jumpTimeToApex = 0.4f;

	public float moveForceFactor = 1f;
	/// <summary>
	/// Both values are overwritten in Start.
	/// </summary>
	float jumpForceFactor = 5.0f;
	float gravityFactor = 9.8f;

	public Block currBlock;
	public Block prevBlock;
	public Block nextBlock;
	public Block nextPotentialBlock;
	public Vector3Int coord { get { return Vector3Int.RoundToInt (transform.position); } }
	public Vector3Int screenCoord { get { return OrthoIso.Utility.WorldToScreen (coord); } }

	bool changingView;
	bool freezeInput;
	Vector3 spawnPos;

	private Vector3 inputMove;
	/// <summary>
	/// jumpDirty follows the jump event's value; actionKeyDirty is cleared by OnAction.
	/// </summary>
	private bool jumpDirty;
	private bool actionKeyDirty;
	public bool isInAir;

	private Vector3 savedVelocity;
	private Vector3 savedAngularVelocity;

	public Journal journal;
	CarryState carryState;
	public Transform blockHolder;
	Carryable carryable;

	int ditherShaderId = -1;

	private void Awake () {
		instance = this;

		SetRefs ();
	}

	private void SetRefs () {
		if (mesh == null) {
			mesh = GetComponent<MeshRenderer> ();
		}

		if (collider == null) {
			collider = GetComponentInChildren<CapsuleCollider> ();
		}

		if (rigidbody == null) {
			rigidbody = GetComponent<Rigidbody> ();
		}

		if (animController == null) {
			animController = GetComponent<AnimController> ();
		}

		if (meshGO == null) {
			meshGO = transform.Find ("Mesh").gameObject;
		}

		// The global dither is 1 at start, set to 0 on death and tweened back to 1 in Respawn.
		ditherShaderId = Shader.PropertyToID ("_PlayerDitherPercent");
		Shader.SetGlobalFloat (ditherShaderId, 1f);
	}

	private void Start () {
		if (cameraController == null) {
			cameraController = CameraController.Instance;
		}
		InitDeathCondition ();
		spawnPos = transform.position;
		prevCoord = screenCoord;

		// Solves for the gravity and launch speed that reach jumpHeight in jumpTimeToApex: g =
		// 2h/t² and v = g·t. For example, h 1.3 and t 0.4 give g 16.25 and v 6.5.
		gravityFactor = 2 * jumpHeight / jumpTimeToApex / jumpTimeToApex;
		jumpForceFactor = gravityFactor * jumpTimeToApex;

		isInAir = true; // 初始化时设为true，以保证一开始在地面上时自动调整位置

		// Listeners added here are removed in OnDestroy.
		Events.MoveInputEvent.AddListener (OnMoveInput);
		Events.JumpInputEvent.AddListener (SetJumpDirty);
		Events.ActionInputEvent.AddListener (SetActionDirty);
		Events.ViewTweeningEvent.AddListener (OnViewChanging);
		Events.FreezeEvent.AddListener (OnFreeze);
	}

	private void OnDestroy () {
		Events.MoveInputEvent.RemoveListener (OnMoveInput);
		Events.JumpInputEvent.RemoveListener (SetJumpDirty);
		Events.ActionInputEvent.RemoveListener (SetActionDirty);
		Events.ViewTweeningEvent.RemoveListener (OnViewChanging);
		Events.FreezeEvent.RemoveListener (OnFreeze);
	}

	private void Update () {
		if (!playerActive) {
			return;
		}

		Shader.SetGlobalVector ("_PlayerPos", transform.position);

		TestDeath ();

		currCoord = screenCoord;
		// Depth along the screen is ignored, so moving only in z does not recompute the block
		// underfoot.
		if (prevCoord.x != currCoord.x || prevCoord.y != currCoord.y) {
			SetCurrBlock ();
			prevCoord = currCoord;
		}
	}

	private void FixedUpdate () {
		// While paused or frozen, input, animation, damping and clamping are all skipped.
		if (changingView || freezeInput) {
			return;
		}

		if (inputMove != Vector3.zero) {
			Move (inputMove);
		}

		// jumpDirty is not reset by Jump, so holding jump jumps again after the next landing.
		if (!isInAir && jumpDirty) {
			Jump ();
		}

		if (actionKeyDirty) {
			OnAction ();
		}

		if (isInAir) {
			if (rigidbody.velocity.y < 0) {
				animController.SetAnimState(AnimState.Fall);
			}
			Events.SELoopEvent.Invoke(SoundType.FrogMove, false);
		} else {
			if (inputMove == Vector3.zero)
			{
				animController.SetAnimState(AnimState.Idle);
				Events.SELoopEvent.Invoke(SoundType.FrogMove, false);
			}
			else
			{
				animController.SetAnimState(AnimState.Walk);
				Events.SELoopEvent.Invoke(SoundType.FrogMove, true);
			}
		}

		DampSpeed ();
		ClampSpeed ();
	}

	void OnMoveInput (Vector2 input) {
		switch (cameraController.currView) {
			case View.ISO :
				// In the ISO view, input is rotated by -45° onto the world x/z axes. FRONT writes
				// only x, and LEFT writes only z, with the sign flipped.
				input = OrthoIso.Utility.RotateVec2ByAngle (input, -45);
				inputMove.x = ClampInput(input.x);
				inputMove.z = ClampInput(input.y);
				break;
			case View.FRONT :
				inputMove.x = ClampInput(input.x);
				break;
			case View.LEFT :
				inputMove.z = -ClampInput(input.x);
				break;
		}
	}

	float ClampInput(float x)
	{
		// Input at or below Var.MoveDead in magnitude counts as zero.
		return Mathf.Abs(x) > Var.MoveDead ? x : 0;
	}

	// ----------------移动-------------

	private void Move (Vector3 vec) {
		// Scaling by mass makes the velocity change equal to moveForceFactor·vec whatever the
		// mass.
		rigidbody.AddForce (moveForceFactor * rigidbody.mass * vec, ForceMode.Impulse);
		// The player turns to face the move direction, and a carried object is reset to its saved
		// rotation so it does not turn too.
		transform.LookAt (transform.position + vec);
		if (carryState == CarryState.Carrying) {
			carryable.transform.rotation = carryable.savedRotation;
		}
	}

	// --------------跳跃--------------

	void Jump () {
		if (isInAir) {
			return;
		}
		isInAir = true;
		// Unparenting stops the player from moving with a block.
		transform.parent = null;

		if (currBlock) {
			prevBlock = currBlock;
		}
		currBlock = null;

		// Leaving the ground drops a pending carry candidate.
		if (carryState == CarryState.ReadyToCarry) {
			SetCarryState (CarryState.None, null);
		}

		Vector3 velocity = rigidbody.velocity;
		// Only the vertical velocity is replaced; horizontal speed carries into the jump.
		velocity.y = jumpForceFactor;
		rigidbody.velocity = velocity;
		animController.SetAnimState (AnimState.Jump);
		Events.SEOnceEvent.Invoke (SoundType.FrogJump);
	}

	public void Fall () {
		isInAir = true;
		transform.parent = null;

		currBlock = null;
		animController.SetAnimState (AnimState.Fall);
	}

	void OnAction () {
		actionKeyDirty = false;

		// A non-null journal takes priority over carrying.
		if (journal == null) {
			switch (carryState) {
				case CarryState.None:
					break;
				case CarryState.ReadyToCarry:
					CarryBlock ();
					break;
				case CarryState.Carrying:
					PutDownBlock ();
					break;
			}
		} else {
			journal.ShowPage ();
		}
	}

	private void CarryBlock () {
		if (carryable.TryCarry (this)) {
			SetCarryState (CarryState.Carrying, carryable);
			// With no block underfoot after picking up, the player is treated as airborne.
			if (currBlock == null) {
				isInAir = true;
			}
			animController.SetAnimState (AnimState.Carry);
		}
	}

	private void PutDownBlock () {
		// The block can be put down only while standing on a block.
		if (isInAir || !currBlock) {
			return;
		}
		if (carryable.TryPutDown (currBlock.transform)) {
			SetCarryState (CarryState.ReadyToCarry, carryable);
			prevBlock = currBlock;

			// 增加y值判定，放下后有轻微下落
			transform.position += Vector3.up * 1.05f;
			// Zeroing velocity and calling Fall clears currBlock, so the next top-face contact
			// sets it again. nextPotentialBlock records the block just placed.
			rigidbody.velocity = Vector3.zero;
			Fall();

			animController.SetAnimState(AnimState.Drop);
			nextPotentialBlock = carryable.block;
			Events.MapChangeEvent.Invoke();
		}
	}

	private void InitDeathCondition () {
		// Example: a projection at y -5 lowers deathY to -5, so death happens below -6.
		foreach (var proj in InvisibleManager.Instance.projSet) {
			var roundedCoord = proj.coord;
			if (roundedCoord.y < deathY) {
				deathY = roundedCoord.y;
			}
		}
	}

	private void TestDeath () {
		if (transform.position.y < deathY - 1f) { // 下降1f的距离判定死亡
			Die ();
		}
	}

	public void Die () {
		SetPlayerActive (false);

		// Hides the player through the global dither before respawning.
		Shader.SetGlobalFloat (ditherShaderId, 0f);

		rigidbody.velocity = Vector3.zero;

		Respawn ();
	}

	private void Respawn () {
		Vector3 respawnPos = spawnPos;
		
		// When Var.RespawnPrevBlock is set, the player respawns above the centre of prevBlock's
		// top-face collider, at (1 + RespawnOffsetY)·0.55 above it, e.g. 0.55 for an offset of 0.
		// If prevBlock is the block being carried, spawnPos is used instead.
		if (Var.RespawnPrevBlock)
		{
			Carryable c;
			if (carryState == CarryState.Carrying &&
				(c = prevBlock.GetComponent<Carryable>()) != null &&
				c == carryable)
			{
			}
			else
			{
				var quad = prevBlock.GetQuad (QuadDir.TOP);
				respawnPos = quad.transform.TransformPoint (quad.boxCollider.center) + (1 + Var.RespawnOffsetY) * Vector3.up * 0.55f;
			}
		}

		transform.position = respawnPos;

		float playerDither = 0;
		// Tweens the dither from 0 to 1 over one second, writing the global value at each step.
		DOTween.To (() => playerDither, x => {
			playerDither = x;
			Shader.SetGlobalFloat(ditherShaderId, playerDither);
		}, 1f, 1f);
		SetPlayerActive (true);

		InvisibleManager.Instance.ResetAllBlocks ();
		// Recomputes currBlock from topSet and raises the coordinate-change event.
		SetCurrBlock ();
	}

	void OnViewChanging (bool isChanging) {
		changingView = isChanging;
		if (changingView) {
			Pause ();
		} else {
			Resume ();
		}
	}

	/// <summary>
	/// Saves both velocities, zeroes them and freezes position and rotation. Two Pause calls
	/// without a Resume save the zeroed values, which Resume then restores.
	/// </summary>
	public void Pause () {
		inputMove = Vector3.zero;
		animController.SetAnimState (AnimState.Idle);
 		playerActive = false;
		savedVelocity = rigidbody.velocity;
		savedAngularVelocity = rigidbody.angularVelocity;

		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
	}

	void OnFreeze (bool isFreeze) {
		if (isFreeze) {
			freezeInput = true;
			Pause ();
		} else {
			freezeInput = false;
			Resume ();
		}
	}

	public void Resume () {
		playerActive = true;
		rigidbody.velocity = savedVelocity;
		rigidbody.angularVelocity = savedAngularVelocity;

		// Leaves only rotation frozen.
		rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
	}

	// --------------踩到／离开碰撞体--------------

	void OnCollisionEnter (Collision collision) {
		Quad quad;
		if (carryState != CarryState.Carrying)
		{
			// The Carryable is looked up on the parent of the collider that was hit.
			var c = collision.transform.parent.GetComponent<Carryable>();
			if (c != null)
			{
				SetCarryState (CarryState.ReadyToCarry, c);
			}
		}
		if ((quad = collision.transform.GetComponent<Quad> ()) != null) {
			// Faces of the block currently being carried are ignored.
			if (carryable != null && quad.myBlockProj.GetInstanceID () == carryable.block.myProj.GetInstanceID () && carryable.isCarried)
			{
				return;
			}

			// A face counts as a top face when its up vector matches world up within 1e-5.
			if ((quad.transform.up - Vector3.up).magnitude < 0.00001f) {
				topSet.Add (quad);

				ValidateTopSet ();

				// Landing events fire only on the first top contact while airborne.
				if (isInAir) {
					isInAir = false;
					Events.PlayerOnLand.Invoke ();
					Events.SEOnceEvent.Invoke (SoundType.FrogLand);
					SetCurrBlock ();
				}
			}
		}
	}

	private void OnCollisionExit (Collision collision) {
		if (carryState == CarryState.ReadyToCarry)
		{
			var c = collision.transform.parent.GetComponent<Carryable>();
			// A carry candidate is dropped only once its top face has left topSet.
			if (c != null && c == carryable && !topSet.Contains(c.block.GetQuad (QuadDir.TOP)))
			{
				SetCarryState (CarryState.None, null);
			}
		}
		Quad quad;
		if ((quad = collision.transform.GetComponent<Quad> ()) != null && topSet.Contains (quad)) {
			topSet.Remove (quad);

			// Fall requires no remaining top faces and downward motion, so crossing between
			// adjacent blocks or rising does not drop the player.
			if (topSet.Count == 0 && rigidbody.velocity.y < 0) {
				Fall ();
			}
		}
	}

	private void OnTriggerExit (Collider other) {
		Block block;
		if ((block = other.GetComponent<Block> ()) != null) {
			// Re-enables quad collision on the block the player left.
			block.SetQuadCollision (true);
		}
	}
	// ---------------------------

	private void SetPlayerActive (bool active) {
		playerActive = active;
		// The mesh and collider are disabled together with the active flag.
		meshGO.SetActive (active);
		collider.enabled = active;
	}

	private void SetJumpDirty (bool isDirty) {
		if (!freezeInput) {
			jumpDirty = isDirty;
		}
	}

	private void SetActionDirty () {
		if (!freezeInput) {
			actionKeyDirty = true;
		}
	}

	private void SetCurrBlock () {
		Block prevCurrBlock = currBlock;
		// When several faces are touched, the current block's face is taken out so that First()
		// picks another block, then put back. For example, with topSet {A, B} and currBlock A,
		// this picks B.
		bool tempAdd = topSet.Count > 1 && currBlock != null;
		Quad tempQuad = null;
		if (tempAdd) {
			tempQuad = currBlock.GetQuad (QuadDir.TOP);
			tempAdd = topSet.Remove (tempQuad);
		}

		if (currBlock != null && prevBlock != currBlock) {
			prevBlock = currBlock;
		}
		currBlock = topSet.Count == 0 ? null : topSet.First ().myBlockProj.myBlock;
		
		// A carried block never counts as the block underfoot.
		if (carryable != null && currBlock?.GetInstanceID() == carryable.block.GetInstanceID() && carryable.isCarried)
		{
			currBlock = null;
		}

		if (tempAdd) {
			topSet.Add (tempQuad);
		}

		// The event fires on a block change and also whenever no block is underfoot.
		if (currBlock != prevCurrBlock || currBlock == null) {
			Events.PlayerCoordChangeEvent.Invoke ();
		}
	}

	/// <summary>
	/// ReadyToCarry moves the hint to the new block; any other state hides the hint on the current
	/// carryable. The new block is stored afterwards.
	/// </summary>
	private void SetCarryState (CarryState state, Carryable block) {
		carryState = state;
		if (carryState == CarryState.ReadyToCarry)
		{
			if (carryable != null && carryable != block)
			{
				carryable.ShowHint(false);
			}
			block.ShowHint(true);
		}
		else
		{
			carryable.ShowHint(false);
		}
		carryable = block;
		Events.CarryChangeEvent.Invoke (state);
	}

	/// <summary>
	/// Aligns the player with the block on the depth axis of the current view.
	/// </summary>
	private void Adjust () {
		Vector3 pos = transform.position;
		Vector3 blockPos = currBlock.transform.position;

		switch (cameraController.currView) {
			case View.FRONT :
				pos.z = blockPos.z;
				break;
			case View.LEFT :
				pos.x = blockPos.x;
				break;
			case View.ISO :
				break;
		}

		transform.position = pos;

	}

	private void DampSpeed () {
		Vector3 vel = rigidbody.velocity;

		// An axis with no input is multiplied by dampFactor each step and set to 0 once within
		// 0.1. For example, 1.5 at 0.5 becomes 0.75, 0.375, 0.1875, 0.094, then 0.
		if (inputMove.x == 0 && vel.x != 0) {
			if (vel.x > 0.1f || vel.x < -0.1f) {
				vel.x *= dampFactor;
			} else {
				vel.x = 0;
			}
		}

		if (inputMove.z == 0 && vel.z != 0) {
			if (vel.z > 0.1f || vel.z < -0.1f) {
				vel.z *= dampFactor;
			} else {
				vel.z = 0;
			}
		}
		rigidbody.velocity = vel;
	}

	private void ClampSpeed () {
		Vector3 vel = rigidbody.velocity;
		float yBackup = vel.y;
		vel.y = 0;

		// Clamps each axis, then the total horizontal speed, and keeps vertical speed. For
		// example, with a max of 1.5, (1.5, 0, 1.5) of length 2.12 becomes about (1.06, 0, 1.06).
		float clampMagnitude = isInAir ? maxJumpingMoveSpeed : maxMoveSpeed;
		vel.x = Mathf.Clamp (vel.x, -clampMagnitude, clampMagnitude);
		vel.z = Mathf.Clamp (vel.z, -clampMagnitude, clampMagnitude);

		var clampedMagnitude = Mathf.Clamp (vel.magnitude, -clampMagnitude, clampMagnitude);
		vel.Normalize ();
		vel = vel * clampedMagnitude;
		vel.y = yBackup;

		rigidbody.velocity = vel;
	}

	/// <summary>
	/// Drops faces of carried blocks and faces whose collider centre lies more than 1 unit away in
	/// x or z.
	/// </summary>
	void ValidateTopSet () {
		Vector3 offset = Vector3.zero;
		remove.Clear();

		foreach (var quad in topSet) {
			if (quad.myBlockProj.myType == Projectable.MyProjType.CARRY &&
				quad.myBlockProj.myCarry.isCarried
			)
			{
				remove.Add(quad);
				continue;
			}

			offset = quad.transform.TransformPoint (quad.boxCollider.center) - transform.position;
			if (Mathf.Abs (offset.x) > 1 || Mathf.Abs (offset.z) > 1) {
				remove.Add (quad);
			}
		}

		// Removal goes through a separate set because topSet cannot change while it is being
		// enumerated.
		topSet.RemoveWhere (quad => remove.Contains (quad));
		remove.Clear();
	}
}
