/*
 * Shows or hides a projectable object when its target is activated or deactivated, and isDisappear
 * swaps which of the two calls shows it. Awake finds the sibling Projectable and AppearEffect and
 * works out the starting hidden state. Start then applies that state by locking button mechs,
 * removing the object from the invisible-manager set and hiding its mesh. Show and Hide return
 * early when the object is already in the requested state. Otherwise they toggle the box collider
 * and set membership, raise map-change and sound events, and run the effect. Show unlocks mechs
 * only in the effect's completion callback.
 */
using DG.Tweening;
using UnityEngine;

public class Appear : MonoBehaviour, ITarget
{
    public enum AppearEffectType
    {
        NONE = -1,
        PARTICLE = 0, 
        ANIM = 1,
    }
    public AppearEffectType effectType;
    AppearEffect _effect;

    /// <summary>
    /// true if the target is to disappear on targetLock change/event
    /// </summary>
    public bool isDisappear;

    bool _isHidden = true;

    Projectable _myProj;

    private void Awake() {
        _myProj = GetComponent<Projectable>();
        _effect = GetComponent<AppearEffect>();
        // An object that disappears on activation starts visible, and one that appears on
        // activation starts hidden.
        _isHidden = !isDisappear;
    }

    void Start(){
        
        SetMechLocked(_isHidden); // hides particle while appeard

        if (_isHidden) {
            InvisibleManager.Instance.RemoveProjFromSet(_myProj);

            // hides mesh
            _myProj.HideMesh();
        } else if (_effect != null) {
            _effect.SetDisappear(isDisappear);
        }
    }

    public void Activate() {
        if (!enabled)
        {
            return;
        }

        if (!isDisappear) {
            Show();
        } else {
            Hide();
        }
    }

    public void Deactivate(){
        if (!enabled)
        {
            return;
        }

        if (!isDisappear) {
            Hide();
        } else {
            Show();
        }
    }


    public void Show() {
        // Returning early keeps the map-change and sound events from firing again when the object
        // is already shown.
        if (!_isHidden) {
            return;
        }

        _isHidden = false;

        _myProj.boxCollider.enabled = true;

        InvisibleManager.Instance.AddProjToSet(_myProj);
        
        Events.MapChangeEvent.Invoke();
        
        Events.SEOnceEvent.Invoke(SoundType.Appear);

        if (_effect != null)
        {
            // Mechs stay locked until the effect reports completion through AfterAppear, so with
            // no effect attached they stay locked.
            _effect.ActivateEffect(AfterAppear);
        }
        else
        {
            Debug.LogError("no effect attached to appear: " + name);
        }
    }


    private void AfterAppear()
    {
        SetMechLocked(false);

        Events.MapChangeEvent.Invoke();
    }

    public void Hide() {
        if (_isHidden) {
            return;
        }

        _isHidden = true;

        // A player parented under this object is made to fall before the collider is turned off.
        var player = transform.GetComponentInChildren<PlayerController>();
        if (player) { player.Fall(); }

        if (_myProj.isBlock)
        {
            _myProj.myBlock.SetQuadCollision(false);
        }

        _myProj.boxCollider.enabled = false;

        SetMechLocked(true);
        InvisibleManager.Instance.RemoveProjFromSet(_myProj);
        Events.MapChangeEvent.Invoke();

        Events.SEOnceEvent.Invoke(SoundType.Disappear);

        if (_effect != null)
        {
            _effect.DeactivateEffect(null);
        }
    }
    
    /// <summary>
    /// GetComponentsInChildren includes this object's own Projectable. For every button among them,
    /// the first particle system under its mech mesh is stopped while locked and played when
    /// unlocked.
    /// </summary>
    void SetMechLocked(bool isLocked)
    {
        _myProj.isLockedByAppear = isLocked;
        var projs = _myProj.GetComponentsInChildren<Projectable>();
        foreach (var p in projs)
        {
            if (p.myType == Projectable.MyProjType.BUTTON)
            {
                // hides particle while appeard
                var ps = p.myMech.mesh.GetComponentInChildren<ParticleSystem>();
                if (ps)
                {
                    if (isLocked)
                    {
                        ps.Stop();
                    }
                    else
                    {
                        ps.Play();
                    }
                }

            }
        }
    }

}
