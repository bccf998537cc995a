/*
 * A puzzle piece that combines with the other pieces of its PieceFamily. A Bottom piece collects
 * the family's Pieces in Awake. After each map change, and when a view change ends, it checks in
 * Update whether each mechType slot is filled by a piece at the expected screen offset. On a match
 * it marks itself combined, runs a focus sequence chosen by focusType, toggles the Appear
 * components of the matched pieces, activates its targets and plays the combine sound. A piece
 * whose pieceList stays empty never matches, since no slot bit can be set. The outline is shown
 * only while the piece is not locked by an Appear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using OrthoIso;

public class Piece : Mech
{
    public enum MechType
    {
        Bottom,
        Top
    }

    /// <summary>
    /// Offsets are indexed by (int)mechType: slot 0 (Bottom) at (0,0) and slot 1 (Top) at (0,1).
    /// IsAllInPlace looks the family up here, so any family that is checked needs an entry.
    /// </summary>
    private static Dictionary<PieceFamily, List<Vector2Int>> piecePositions = new Dictionary<PieceFamily, List<Vector2Int>>()
    {
        {
            PieceFamily.Supporter, new List<Vector2Int>()
            {
                new Vector2Int(0,0), new Vector2Int(0,1)
            }
        },
        {
            PieceFamily.Incline, new List<Vector2Int>()
            {
                new Vector2Int(0,0), new Vector2Int(0,1)
            }
        }
    };

    public PieceFamily pieceFamily;

    public MechType mechType;
    [HideInEditor] public List<Piece> pieceList = new List<Piece>();
    [HideInEditor] public Appear myAppear;

    public List<Target> targets = new List<Target>();
    List<Appear> toDisappear = new List<Appear>();

    public FocusEnum focusType = FocusEnum.Both;
    bool checkMatchDirty = true;
    DrawOutline m_outline;
    bool isCombined = false;

    protected override void Awake()
    {
        base.Awake();
        myAppear = GetComponent<Appear>();

        // FindFamily runs only for Bottom pieces with no list set in the inspector; the list
        // includes this piece and only Pieces that FindObjectsOfType returns.
        if (mechType == MechType.Bottom && pieceList.Count == 0)
        {
            FindFamily();
        }
    }

    void Start()
    {
        foreach (var target in targets)
        {
            // Targets start off and are switched on only by ActivateTargets after a match.
            target.Deactivate();
        }

        Events.ViewTweeningEvent.AddListener(OnViewChanging);
        Events.MapChangeEvent.AddListener(SetMatchDirty);

        //Show outline
        if (!myProj.isLockedByAppear)
        {
            // Reads the grandparent's name, so this branch needs two parent levels.
            Debug.Log(transform.parent.parent.name + " is not locked by appear");
            if (m_outline == null)
                m_outline = gameObject.AddComponent<DrawOutline>();
        }
        else
        {
            if (GetComponent<DrawOutline>() != null)
                DestroyImmediate(GetComponent<DrawOutline>());
        }
        RefreshOutline();
    }

    void RefreshOutline()
    {
        if (!myProj.isLockedByAppear)
        {
            // m_outline is set only when Start added it, so the null-conditional covers pieces
            // that were locked at start.
            m_outline?.AddToOutlineList();
        }
        else
            m_outline?.RemoveFromOutlineList();
    }

    void OnDestroy()
    {
        Events.ViewTweeningEvent.RemoveListener(OnViewChanging);
        Events.MapChangeEvent.RemoveListener(SetMatchDirty);
    }

    void Update()
    {
        if (checkMatchDirty)
        {
            checkMatchDirty = false;
            CheckIfMatched();
        }
    }

    void OnViewChanging(bool isChanging)
    {
        if (!isChanging)
        {
            checkMatchDirty = true;
        }
    }

    void SetMatchDirty()
    {
        checkMatchDirty = true;
    }

    void FindFamily()
    {
        Piece[] allPieces = FindObjectsOfType<Piece>();

        foreach (var piece in allPieces)
        {
            if (piece.pieceFamily == pieceFamily)
            {
                pieceList.Add(piece);
            }
        }
    }

    void CheckIfMatched()
    {
        RefreshOutline();
        // isCombined is never reset here, so a piece combines once and later checks return early.
        if (!gameObject.activeInHierarchy || isCombined || myProj.isLockedByAppear || isCarried)
        {
            return;
        }

        // IsAllInPlace refills toDisappear with the Appear of each matched piece.
        toDisappear.Clear();
        if (IsAllInPlace())
        {
            isCombined = true;
            if (targets.Count > 0)
            {
                var positions = new List<Vector3>();
                foreach (var target in targets)
                {
                    // Targets that are pieces of this family are left out of the focus center.
                    if (target.obj is MonoBehaviour mb)
                    {
                        if (mb is Piece && pieceList.Contains(mb as Piece))
                        {
                            continue;
                        }
                        positions.Add(mb.transform.position);
                    }
                }

                //compute the center of mass
                var cm = Vector3.zero;
                foreach (var position in positions)
                {
                    cm += position;
                }

                // The average of the target positions: (0,0,0) and (2,0,4) give (1,0,2); with no
                // positions the camera focuses on this piece.
                cm = positions.Count > 0 ? cm / positions.Count : transform.position;
                var selfPos = transform.position;
                switch (focusType)
                {
                    case FocusEnum.Self:
                        // Self: focuses on this piece, then disappears and activates the targets
                        // in one combined delegate.
                        Events.FocusEvent.Invoke(new FocusInfo(selfPos,
                            /*onComplete*/ (Action)TryDisappear + ActivateTargets, null));
                        break;

                    case FocusEnum.Target:
                        // Target: disappears at once, then focuses on the target center and
                        // activates the targets there.
                        TryDisappear();
                        Events.FocusEvent.Invoke(new FocusInfo(cm, /*onComplete*/ ActivateTargets, null));
                        break;

                    case FocusEnum.Both:
                        // Both: chains two focuses, first this piece with the disappear, then the
                        // target center with activation.
                        Events.FocusEvent.Invoke(new FocusInfo(selfPos,
                            /*onComplete*/ TryDisappear,
                            new FocusInfo(cm, /*onComplete*/ ActivateTargets, null)));
                        break;
                }
            }
            else
            {
                // Only reached when targets is empty, so ActivateTargets does nothing and the
                // pieces disappear at once.
                ActivateTargets();
                TryDisappear();
            }

            Events.SEOnceEvent.Invoke(SoundType.PieceCombine);
        }
    }

    void ActivateTargets()
    {
        foreach (var target in targets)
        {
            target.Activate();
        }
    }

    bool IsAllInPlace()    // Called every time map changes
    {
        var coords = piecePositions[pieceFamily];
        var numberOfPieces = coords.Count;
        var valBits = 0;
        // A mask with one bit per slot; two slots give 0b11 = 3.
        var sumOfValBits = (1 << numberOfPieces) - 1;

        foreach (var pc in pieceList)
        {
            if (pc.gameObject.activeInHierarchy && !pc.myProj.isLockedByAppear && !pc.isCarried)
            {
                // Each slot is filled at most once, by the first qualifying piece in list order;
                // later pieces of the same type are not added to toDisappear.
                var i = (int)pc.mechType;
                var bit = 1 << i;
                if ((valBits & bit) == 0 && IsInPlace(pc, coords[i])) //attach only once
                {
                    if (pc.myAppear != null)    // if pieces are disappear mech, set reactivate pieces
                    {
                        toDisappear.Add(pc.myAppear);
                    }
                    valBits |= bit;
                }
            }
        }

        return valBits == sumOfValBits;
    }

    bool IsInPlace(Piece pc, Vector2Int pos) //relative position of bottom and top
    {
        // Offsets are measured from this piece, which must face the camera in the current view;
        // the other piece must match its rotation to within 0.01 degrees.
        Projectable bottom = GetComponent<Projectable>();
        if (!bottom || Quad.GetQuadFacingByUp(transform.up, CameraController.Instance.currView) != QuadFacing.FACE)
        {
            return false;
        }

        Projectable piece = pc.GetComponent<Projectable>();
        if (!piece)
        {
            return false;
        }

        if (Quaternion.Angle(transform.rotation, pc.transform.rotation) > 0.01f)
        {
            return false;
        }

        Vector3Int basePos = bottom.screenCoord;
        Vector3Int relativePos = piece.screenCoord - basePos;

        // The local right and forward axes, rounded and converted to screen space, form the basis
        // that maps the table offset to screen x,y; depth is not compared.
        Vector3Int rightView = OrthoIso.Utility.WorldToScreen(Vector3Int.RoundToInt(transform.right));
        Vector3Int forwardView = OrthoIso.Utility.WorldToScreen(Vector3Int.RoundToInt(transform.forward));

        Vector2Int screenPos = OrthoIso.Utility.MultiplyBasis(pos, rightView, forwardView);
        return relativePos.x == screenPos.x && relativePos.y == screenPos.y;
    }

    void TryDisappear()
    {
        foreach (var appear in toDisappear)
        {
            if (appear.isDisappear)
            {
                // Flips each matched Appear: a disappeared one is activated, any other is
                // deactivated. Disabling the component keeps it from being matched again.
                appear.Activate();
            }
            else
            {
                appear.Deactivate();
            }

            appear.GetComponent<DrawOutline>()?.RemoveFromOutlineList();

            appear.enabled = false; //disable further attachment
        }
    }
}
