/*
 * Sorts a scene object by the components it carries (block kinds, mech kinds, hint, collectible,
 * finish or other). It then moves its visible meshes and colliders to projected positions for the
 * camera's current view. In FRONT and LEFT views, blocks move each Quad of their Block to a target
 * position, pushing covered objects one unit deeper. In ISO view, a separate pass decides face by
 * face which quads move. Mechs take their screen coordinate from their parent block plus an offset
 * for the direction they face. ResetProperty clears per-projection state, and ResetInvisible puts
 * meshes back at the object's own position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using OrthoIso;
using Sirenix.OdinInspector;

///////////////////////////////////////////////////////////
// Projectable.cs
// A class for objects that can be projected by the camera.
// 
// This class only manages things that get projected during
// an orthographic camera view.
///////////////////////////////////////////////////////////
public class Projectable : MonoBehaviour
{
    /// <summary>
    /// Static, so one value is shared by every instance.
    /// </summary>
    public static bool showInvisibleInEditor = true;


    /// <summary>
    /// Used to determine which functions of the projectable are controlled by other classes.
    /// For example, the Player will move mechs that are buttons.
    /// </summary>
    public enum MyProjType
    {
        BLOCK,
        MOVER,
        ROTATOR,
        CARRY,
        BUTTON,
        PIECE,
        CIRCUIT,
        MAGNET,
        FOLIAGE,
        HINT,
        COLLECTIBLE,
        FINISH,
        OTHER,
        /// <summary>
        /// TypeCount equals the number of real kinds before it (13); ELSE is -1 and so stays
        /// outside that range.
        /// </summary>
        TypeCount,
        ELSE = -1,
    }
    #region Variables
    /// <summary>
    /// Tells us if we are visible in the overworld for raycasting.
    /// We don't want so select the actual meshes in the overworld.
    /// </summary>
    public bool isVisible = true;

    /// <summary>
    /// Set to true when we are locked by the appear script; player can't change our transform.
    /// </summary>
    public bool isLockedByAppear;

    public bool willCoverMech = true;

    /// <summary>
    /// List of neighbours relative to our screen position.
    /// Neighbour meaning a projectable block that is projected at distance 1.
    /// This list must be cleared upon playing.
    /// </summary>
    public List<Projectable> myNeighbours = new List<Projectable>();
    /// <summary>
    /// A HashSet, so adding the same parent twice keeps one entry.
    /// </summary>
    public HashSet<Projectable> myNeighbourParents = new HashSet<Projectable>();

    /// <summary>
    /// Reference to any projectable covering this current object.
    /// Currently only in consideration for tracking covered Mechs.
    /// </summary>
    public Projectable coveredByMe;

    /// <summary>
    /// Check for if this object is front of the player based on the camera.
    /// </summary>
    public bool isInFrontOfPlayer;

    /// <summary>
    /// Check for if this object is behind the player based on the camera.
    /// </summary>
    public bool isBehindPlayer;

    /// <summary>
    /// This is to check if this block is in a corner which causes a conflict in its projection logic
    /// and an impossible spatial relationship.
    /// </summary>
    public bool isInImpossibleLoop;
    /// <summary>
    /// When true, MoveInvisible moves a mech's collider (and a Button's mesh) to the projected
    /// position; when false, it resets them to the mech's own place.
    /// </summary>
    public bool needToProjectMech;
    #endregion

    /// <summary>
    /// Holds onto the position where this projectable has been last projected.
    /// </summary>
    public Vector3 myProjectPos = Vector3.negativeInfinity;

    /// <summary>
    /// The offset of the box collider when projected, since quad tops differ from block bottoms.
    /// </summary>
    public Vector3 boxColliderOrigPos = new Vector3(0f, -0.05f, 0f);

    /// <summary>
    /// Awake sets this for mechs from an ancestor transform, and screenCoord for mechs depends on
    /// it; ResetProperty clears it for collectibles.
    /// </summary>
    public Projectable parentProjectable;

    public Block myBlock;
    public Mover myMover;
    public Rotator myRotator;
    public Carryable myCarry;

    public Mech myMech;
    public Hint myHint;

    public Collectible myCollectible;
    public Finish myFinish;

    public MyProjType myType;
    /// <summary>
    /// Awake sets BLOCK before checking the subtypes, so movers, rotators and carryables all have
    /// myBlock assigned.
    /// </summary>
    public bool isBlock => 
        myType == MyProjType.BLOCK ||
        myType == MyProjType.MOVER ||
        myType == MyProjType.ROTATOR ||
        myType == MyProjType.CARRY;

    public bool isBlockButNotMover =>
        myType == MyProjType.BLOCK ||
        myType == MyProjType.ROTATOR ||
        myType == MyProjType.CARRY;

    public bool isMech =>
        myType == MyProjType.BUTTON ||
        myType == MyProjType.PIECE ||
        myType == MyProjType.CIRCUIT ||
        myType == MyProjType.MAGNET || 
        myType == MyProjType.FOLIAGE;

    public bool isMechButNotFoliage =>
        myType == MyProjType.BUTTON ||
        myType == MyProjType.PIECE ||
        myType == MyProjType.CIRCUIT ||
        myType == MyProjType.MAGNET;

    public bool isCollectible =>
        myType == MyProjType.COLLECTIBLE || myType == MyProjType.FINISH;

    // camera
    private CameraController cameraController;

    public BoxCollider boxCollider;



    #region Unity Funcs
    void Awake()
    {
        if (boxCollider == null)
            boxCollider = GetComponent<BoxCollider>();

        // The first match wins. A Block with a Mover becomes MOVER even if it also has a Rotator,
        // and myRotator and myCarry are then left unassigned.
        if ((myBlock = GetComponent<Block>()) != null)
        {
            myType = MyProjType.BLOCK;
            myMover = GetComponent<Mover>();
            if (myMover != null)
            {
                myType = MyProjType.MOVER;
                return;
            }
            myRotator = GetComponent<Rotator>();
            if (myRotator != null)
            {
                myType = MyProjType.ROTATOR;
                return;
            }
            myCarry = GetComponent<Carryable>();
            if (myCarry != null)
            {
                myType = MyProjType.CARRY;
                return;
            }
        }
        else if ((myMech = GetComponent<Mech>()) != null)
        {
            // If the mech is none of the listed subtypes, myType keeps whatever value it already
            // held.
            if (myMech is Button)
            {
                myType = MyProjType.BUTTON;
            }
            else if (myMech is Piece)
            {
                myType = MyProjType.PIECE;
            }
            else if (myMech is Circuit)
            {
                myType = MyProjType.CIRCUIT;
            }
            else if (myMech is Magnet)
            {
                myType = MyProjType.MAGNET;
            }
            else if (myMech is Foliage)
            {
                myType = MyProjType.FOLIAGE;
            }

            if (myType == MyProjType.FOLIAGE)
            {
                // Foliage expects its block three transform levels up and other mechs expect it
                // two levels up. A shallower hierarchy throws when it reaches a null parent.
                parentProjectable = transform.parent.parent.parent.GetComponent<Projectable>();
            }
            else
            {
                parentProjectable = transform.parent.parent.GetComponent<Projectable>();
            }
        }
        else if ((myHint = GetComponent<Hint>()) != null)
        {
            myType = MyProjType.HINT;
        }
        else if ((myCollectible = GetComponent<Collectible>()) != null)
        {
            myType = MyProjType.COLLECTIBLE;
            // Finish is a kind of Collectible, so it is tested after the general case.
            if (myCollectible is Finish)
            {
                myType = MyProjType.FINISH;
            }
        }
        else
        {
            myType = MyProjType.OTHER;
        }
    }

    void Start()
    {
        // Cached once here; MovePlayer, MoveMeshToInfinity, ProjectInvisible and
        // GetNeighbourScreenCoord read currView through it.
        if (cameraController == null) cameraController = CameraController.Instance;
    }
    #endregion

    #region Movement
    /// <summary>
    /// Try to give the player some extra height as they passed the Quad coordinate.
    /// This fixes the player jump state if they exited a block, causing the game to be
    /// in the alternate state of the player is not grounded.
    /// </summary>
    public void MovePlayer(PlayerController player)
    {
        // && binds tighter than ||, so this returns for anything that is not a block, and for a
        // carryable block that is currently carried.
        if (!isBlock || myCarry != null && myCarry.isCarried) return;
        Quad q = myBlock.GetQuad(QuadDir.TOP);
        BoxCollider b = q.boxCollider;

        // v BEGIN MOVE PLAYER TO LAST POS
        Vector3 posDelta = player.transform.position - q.transform.TransformPoint(b.center);
        {
            // Parents the player to this object, so the player moves with it from now on.
            player.transform.parent = transform;
        }

        // ^ END MOVE PLAYER TO LAST POS
        if (Mathf.Approximately(posDelta.x, 1) && Mathf.Approximately(posDelta.z, 1))
        {
            return;
        }

        // For example, a vertical offset of 2.05 gives currTarget 2.
        float currTarget = Mathf.Floor(posDelta.y); // to keep it on the top surface
        switch (cameraController.currView)
        {
            case View.FRONT:
                posDelta.z = 0;
                break;
            case View.LEFT:
                posDelta.x = 0;
                break;
            case View.ISO:
                // Continuing the example: 2.05 - 2 < 0.1, so currTarget becomes 1. The offset then
                // shifts by (1, -1, 1), to x+1, 1.05 and z+1, which is the same diagonal the mover
                // path below uses for its covered block.
                if (posDelta.y - currTarget < 0.1)
                {
                    currTarget -= 1;
                }
                posDelta.x += currTarget;
                posDelta.y -= currTarget;
                posDelta.z += currTarget;
                break;
        }
        // Reads the top quad's center again and adds the adjusted offset to place the player.
        player.transform.position = myBlock.GetQuad(QuadDir.TOP).transform.TransformPoint(myBlock.GetQuad(QuadDir.TOP).boxCollider.center) + posDelta;
    }
    public void MoveInvisible(Vector3 pos)
    {
        View projectedView = CameraController.Instance.currView;
        // Only the flat views are handled here; ISO goes through the five-flag overload.
        if (projectedView == View.ISO) return;

        myProjectPos = pos;

        if (isBlock)
        {
            // One unit further along the view's depth: forward in FRONT, right in LEFT.
            Vector3 pushBackOffset = projectedView == View.FRONT ? Vector3.forward : Vector3.right;

            foreach (Quad q in myBlock.quadList)
            {
                // Each quad sits half a unit along its own up from pos, so the faces form a unit
                // cube around the projected point.
                q.transform.position = pos + q.transform.up * .5f;
                // if it's behind the player, we hide it so it won't occlude players mesh
                if (isBehindPlayer)
                {
                    // A block behind the player is shifted one unit deeper, and its quad collider
                    // centers are left as they were.
                    q.transform.position += pushBackOffset;
                }
                else
                {
                    q.boxCollider.center = boxColliderOrigPos;
                }
            }
                
            // Moves the block's own collider onto the projected point by converting that point
            // into local space.
            this.boxCollider.center = transform.InverseTransformPoint(pos);

            if (coveredByMe != null)
            {
                // A covered object is drawn one unit deeper than this block. The call recurses
                // until an object with no coveredByMe is reached.
                coveredByMe.MoveInvisible(pos + pushBackOffset);
            }
        }
        else if (isMech)
        {
            if (needToProjectMech)
            {
                if (boxCollider != null) boxCollider.center = transform.InverseTransformPoint(pos);
                // Only a Button's mesh follows the projected position; other mech kinds move only
                // their collider.
                if (myMech is Button)
                {
                    (myMech as Button).mesh.position = pos;
                }
            }
            else
            {
                if (boxCollider != null) boxCollider.center = Vector3.zero;
                if (myType == MyProjType.BUTTON)
                {
                    (myMech as Button).mesh.localPosition = Vector3.zero;
                }
                else if (myType == MyProjType.PIECE)
                {
                    (myMech as Piece).mesh.localPosition = Vector3.zero;
                }
                else if (myType == MyProjType.CIRCUIT)
                {
                    (myMech as Circuit).mesh.localPosition = Vector3.zero;
                }
            }
            
            if (coveredByMe != null)
            {
                Vector3 pushBackOffset = projectedView == View.FRONT ? Vector3.forward : Vector3.right;

                // For a mech, the covered object also gets half a unit along the mech's up, on top
                // of the depth push.
                coveredByMe.MoveInvisible(pos + pushBackOffset + transform.up * 0.5f);
            }
        }
    }

    public void MoveInvisible(Vector3 pos, bool moveTop, bool moveFront, bool moveLeft, bool moveBackFaces)
    {
        if (!isBlock) return;

        View projectedView = CameraController.Instance.currView;
        // Returns unless the view is ISO, so this overload works only in the isometric view.
        if (projectedView != View.ISO) return;

        // Each value is 1 when the projected point's screen z is greater than that face's current
        // screen z, -1 when it is smaller, and 0 when they are equal or the face was not moved.
        int xTop = 0;
        int xFront = 0;
        int xLeft = 0;
        int xRight = 0;
        int xBack = 0;
        Vector3 screenPos = Utility.WorldToScreen(pos);

        // v first - calculate the screen z for quad.top, quad.front, quad.left
        foreach (Quad q in myBlock.quadList)
        {
            switch (Quad.GetQuadByUp(q.transform.up))
            {
                case QuadDir.TOP:
                    // The test reduces to !isInImpossibleLoop || moveTop. A face that is not moved
                    // stays in place, but its collider center is shifted to where the face would
                    // be, so collision follows the projection.
                    if (!isInImpossibleLoop || isInImpossibleLoop && moveTop)
                    {
                        if (screenPos.z > q.screenCoord.z)
                        {
                            xTop = 1;
                        }
                        else if (screenPos.z < q.screenCoord.z)
                        {
                            xTop = -1;
                        }
                        q.transform.position = pos + q.transform.up * .5f;
                        q.boxCollider.center = boxColliderOrigPos;
                    }
                    else
                    {
                        q.boxCollider.center = q.transform.InverseTransformPoint(pos + q.transform.up * .5f) + boxColliderOrigPos;
                    }
                    break;
                case QuadDir.FRONT:
                    if (!isInImpossibleLoop || isInImpossibleLoop && moveFront)
                    {
                        if (screenPos.z > q.screenCoord.z)
                        {
                            xFront = 1;
                        }
                        else if (screenPos.z < q.screenCoord.z)
                        {
                            xFront = -1;
                        }
                        q.transform.position = pos + q.transform.up * .5f;
                        q.boxCollider.center = boxColliderOrigPos;
                    }
                    else
                    {
                        q.boxCollider.center = q.transform.InverseTransformPoint(pos + q.transform.up * .5f) + boxColliderOrigPos;
                    }
                    break;
                case QuadDir.LEFT:
                    if (!isInImpossibleLoop || isInImpossibleLoop && moveLeft)
                    {
                        if (screenPos.z > q.screenCoord.z)
                        {
                            xLeft = 1;
                        }
                        else if (screenPos.z < q.screenCoord.z)
                        {
                            xLeft = -1;
                        }
                        q.transform.position = pos + q.transform.up * .5f;
                        q.boxCollider.center = boxColliderOrigPos;
                    }
                    else
                    {
                        q.boxCollider.center = q.transform.InverseTransformPoint(pos + q.transform.up * .5f) + boxColliderOrigPos;
                    }
                    break;
            }
        }
        // v second - draw back.left/back.front/back.top if needed
        // v also calculate the screen z for quad.right and quad.back
        foreach (Quad q in myBlock.quadList)
        {
            switch (Quad.GetQuadByUp(q.transform.up))
            {
                case QuadDir.BACK:
                    // The back face is drawn when the top or left face moved to a greater z, or
                    // both moved to a smaller z. It is also drawn when the one that moved to a
                    // smaller z sits at a screen z at or above the other. Otherwise the back face
                    // keeps its place and its collider state.
                    if (xTop == 1 || xLeft == 1 ||
                        xTop == -1 && xLeft == -1 ||
                        xTop == -1 && myBlock.GetQuad(QuadDir.TOP).screenCoord.z >= myBlock.GetQuad(QuadDir.LEFT).screenCoord.z ||
                        xLeft == -1 && myBlock.GetQuad(QuadDir.LEFT).screenCoord.z >= myBlock.GetQuad(QuadDir.TOP).screenCoord.z)
                    {
                        if (screenPos.z > q.screenCoord.z)
                        {
                            xBack = 1;
                        }
                        else if (screenPos.z < q.screenCoord.z)
                        {
                            xBack = -1;
                        }
                        q.transform.position = pos + q.transform.up * .5f;
                        q.boxCollider.enabled = true;
                    }
                    break;
                case QuadDir.RIGHT:
                    // The right face follows the same rule as the back face, using the front face
                    // in place of the left face.
                    if (xTop == 1 || xFront == 1 ||
                        xTop == -1 && xFront == -1 ||
                        xTop == -1 && myBlock.GetQuad(QuadDir.TOP).screenCoord.z >= myBlock.GetQuad(QuadDir.FRONT).screenCoord.z ||
                        xFront == -1 && myBlock.GetQuad(QuadDir.FRONT).screenCoord.z >= myBlock.GetQuad(QuadDir.TOP).screenCoord.z)
                    {
                        if (screenPos.z > q.screenCoord.z)
                        {
                            xRight = 1;
                        }
                        else if (screenPos.z < q.screenCoord.z)
                        {
                            xRight = -1;
                        }
                        q.transform.position = pos + q.transform.up * .5f;
                        q.boxCollider.enabled = true;
                    }
                    break;
            }
        }
        // v draw bottom if needed
        Quad bottom = myBlock.GetQuad(QuadDir.BOTTOM);
        // The bottom face is drawn whenever the back or the right face was moved to a different
        // screen z.
        if (xRight == 1 || xBack == 1 || xRight == -1 || xBack == -1)
        {
            bottom.transform.position = pos + bottom.transform.up * .5f;
            bottom.boxCollider.enabled = true;
        }

        if(myType == MyProjType.MOVER)
        {
            // draw covered by me in the right location
            if(coveredByMe != null)
            {
                // Worked example: the top quad's collider center is at (2, 3.5, 2). Minus 0.45 up
                // that gives (2, 3.05, 2), and adding (1, -1, 1) gives (3, 2.05, 3), around which
                // the covered block's quads are placed.
                Vector3 offset = new Vector3(1, -1, 1);

                Quad q = myBlock.GetQuad(QuadDir.TOP);
                offset += q.transform.TransformPoint(q.boxCollider.center) - Vector3.up * 0.45f;

                foreach(Quad covered in coveredByMe.myBlock.quadList)
                {
                    covered.transform.position = offset + covered.transform.up * .5f;
                }

                // The covered block's quads are only drawn there and take no collisions.
                coveredByMe.myBlock.SetQuadCollision(false);
            }
        }
    }

    /// <summary>
    /// Called when we should make invisible; either clean up or disable.
    /// </summary>
    public void ResetInvisible()
    {
        // ShowMesh runs first, so block colliders and quad objects are enabled again before
        // anything is moved back.
        ShowMesh();
        if (boxCollider != null)
            boxCollider.center = Vector3.zero;
        if (isBlock)
        {
            foreach (Quad q in myBlock.quadList)
            {
                q.transform.position = transform.position + q.transform.up * .5f;
                q.boxCollider.center = boxColliderOrigPos;
            }
            if (myType == MyProjType.MOVER)
            {
                // Moves the mover's trail to the world origin, not to the block.
                myMover.trailGameObject.transform.position = Vector3.zero;
            }
            return;
        }
        if (isMech)
        {
            switch (myType)
            {
                case MyProjType.BUTTON:
                    (myMech as Button).mesh.localPosition = Vector3.zero;
                    return;
                case MyProjType.PIECE:
                    (myMech as Piece).mesh.localPosition = Vector3.zero;
                    return;
                case MyProjType.CIRCUIT:
                    (myMech as Circuit).mesh.localPosition = Vector3.zero;
                    return;
                default:
                    return;
            }
        }
        if (isCollectible)
        {
            // Puts the dolly offset back at the collectible's own position; the parameterless
            // ProjectInvisible sets it above the parent block.
            myCollectible.dollyScript.offset = myCollectible.transform.position;
        }
    }    

    public void ResetProperty()
    {
        // These four resets apply to every kind. The rest depends on the kind, and each branch
        // returns after its own fields.
        isVisible = true;
        isInFrontOfPlayer = false;
        isBehindPlayer = false;
        coveredByMe = null;
        if (isBlock)
        {
            myNeighbours.Clear();
            myNeighbourParents.Clear();
            myProjectPos = Vector3.negativeInfinity;
            isInImpossibleLoop = false;
            return;
        }
        if (isMech)
        {
            needToProjectMech = false;
            return;
        }
        if (isCollectible)
        {
            parentProjectable = null;
            return;
        }
    }

    public void ShowMesh()
    {
        if (isBlock)
        {
            boxCollider.enabled = true;
            myBlock.SetQuadCollision(true);
            myBlock.SetQuadGameObject(true);
            return;
        }
        if (isMech)
        {
            if (boxCollider != null)
            {
                boxCollider.enabled = true;
            }
            myMech.mesh.gameObject.SetActive(true);
            return;
        }
    }

    /// <summary>
    /// Only blocks are hidden here; mechs and other kinds are left as they are.
    /// </summary>
    public void HideMesh()
    {
        if (isBlock)
        {
            boxCollider.enabled = false;
            myBlock.SetQuadCollision(false);
            myBlock.SetQuadGameObject(false);
            return;
        }
    }

    /// <summary>
    /// Pushes the mesh 256 units along the view's depth; in ISO that is 256 times (1, -1, 1).
    /// </summary>
    public void MoveMeshToInfinity()
    {
        Vector3 pos = transform.position;
        switch (cameraController.currView)
        {
            case View.FRONT:
                pos += Vector3.forward * 256;
                break;
            case View.LEFT:
                pos += Vector3.right * 256;
                break;
            case View.ISO:
                pos += (Vector3.forward + Vector3.right + Vector3.down) * 256;
                break;
            default:
                break;
        }

        if (isBlock)
        {
            foreach (Quad q in myBlock.quadList)
            {
                q.transform.position = pos + q.transform.up * .5f;
                q.boxCollider.center = boxColliderOrigPos;
            }
            // For a block, the quads are moved and its own collider is disabled. For a mech, only
            // the mesh is moved.
            boxCollider.enabled = false;
            return;
        }
        if (isMech)
        {
            myMech.mesh.position = pos;
            return;
        }
    }
    #endregion

    #region Projection
    public void ProjectInvisible(int depth)
    {
        // Does nothing in ISO or while not visible; the ISO cases use the overloads that take
        // flags.
        if (cameraController.currView == View.ISO) return;
        if (!isVisible)
        {
            return;
        }

        if (isBlock)
        {
            // only calculate how deep it should go
            Vector3Int screenPos = screenCoord;
            // For example, screenCoord.z 3 and a target depth of 5 give newDepth 2. That depth,
            // with x and y at zero, is turned into a world offset from the block's position.
            int newDepth = depth - screenPos.z;
            Vector3Int diffWorldPos = Utility.ScreenToWorld(new Vector3Int(0, 0, newDepth));
            Vector3 newPos = transform.position + diffWorldPos;
            MoveInvisible(newPos);
            if (isInFrontOfPlayer || isBehindPlayer)
            {
                // A block in front of or behind the player is still moved, but its quads take no
                // collisions.
                myBlock.SetQuadCollision(false);
                return;
            }
            return;
        }
        if (isMech && isMechButNotFoliage)
        {
            // A mech measures depth from the point half a unit along its up, which is the face it
            // sits on.
            Vector3 screenPos = Utility.WorldToScreen(transform.position + transform.up * 0.5f);
            float newDepth = depth - screenPos.z;
            Vector3 diffWorldPos = Utility.ScreenToWorld(new Vector3(0, 0, newDepth));
            Vector3 newPos = transform.position + diffWorldPos;
            MoveInvisible(newPos);
            return;
        }
    }

    public void ProjectInvisible(Vector3 newPos, bool top, bool front, bool left)
    {
        Vector3Int playerScreenCoord = PlayerController.Instance.screenCoord; //left in for when we want only calc once
        MoveInvisible(newPos, top, front, left, false);
        if (isInFrontOfPlayer || isBehindPlayer)
        {
            if (isBlock)
            {
                myBlock.SetQuadCollision(false);
            }
        }
    }

    public void ProjectInvisible(Vector3 newPos, bool top, bool front, bool left, Projectable curr)
    {
        // If curr is lower on screen than this block, only the top face is turned off. Otherwise
        // only the top face can move, and the left and front faces are turned off.
        if (curr.screenCoord.y < screenCoord.y)
        {
            // left wall
            top = false;
        }
        else
        {
            // top
            left = false;
            front = false;
        }
        MoveInvisible(newPos, top, front, left, false);
    }

    /// <summary>
    /// The first non-zero axis of offset picks the parent face to align with: x picks LEFT, y picks
    /// TOP, z picks FRONT. A zero offset, a non-mech or a missing parent returns without change.
    /// </summary>
    public void ProjectInvisible(Vector3 offset)
    {
        if (!isMech || parentProjectable == null)
        {
            return;
        }

        if (isMechButNotFoliage)
        {
            Quad parentQuad = null;
            if (offset.x != 0)
            {
                parentQuad = parentProjectable.myBlock.GetQuad(QuadDir.LEFT);
            }
            else if (offset.y != 0)
            {
                parentQuad = parentProjectable.myBlock.GetQuad(QuadDir.TOP);
            }
            else if (offset.z != 0)
            {
                parentQuad = parentProjectable.myBlock.GetQuad(QuadDir.FRONT);
            }

            if (parentQuad == null)
            {
                return;
            }

            // The mech's collider moves onto the parent quad's collider center, while its mesh
            // goes back to the mech's local origin.
            boxCollider.center = transform.InverseTransformPoint(parentQuad.transform.TransformPoint(parentQuad.boxCollider.center));
            switch (myType)
            {
                case MyProjType.BUTTON:
                    (myMech as Button).mesh.localPosition = Vector3.zero;
                    break;
                case MyProjType.PIECE:
                    (myMech as Piece).mesh.localPosition = Vector3.zero;
                    break;
                case MyProjType.CIRCUIT:
                    (myMech as Circuit).mesh.localPosition = Vector3.zero;
                    break;
                default:
                    break;
            }
        }
    }

    public void ProjectInvisible()
    {
        if (!isCollectible) return;
        if (myCollectible.parentBlock != null)
        {
            // Puts the collectible's dolly offset half a unit above its parent block's top quad.
            myCollectible.dollyScript.offset = myCollectible.parentBlock.myBlock.GetQuad(QuadDir.TOP).transform.position + Vector3.up * 0.5f;
        }
    }
    #endregion

    #region Trigger
    void OnTriggerExit(Collider coll)
    {
        if (GetComponent<Block>())
        {
            PlayerController c = coll.GetComponent<PlayerController>();
            if (c)
            { }
        }
    }

    public void UpdateColliderPosition(Vector3 pos, bool enable = true)
    {
        // When disabling, the position is left unchanged.
        boxCollider.enabled = enable;
        if (enable) transform.position = pos;
    }
    #endregion

    #region Screen Management
    public Vector3Int screenCoord
    {
        get
        {
            // A mech has no screen position of its own; it takes its parent's coordinate plus the
            // offset for the side it faces. A null parentProjectable throws here.
            if (isMech)
                return parentProjectable.GetNeighbourScreenCoord(transform.up);
            else
                return Utility.WorldToScreen(Vector3Int.RoundToInt(transform.position));
        }
    }

    public Vector3Int coord => Vector3Int.RoundToInt(transform.position);

    public Vector3Int GetNeighbourScreenCoord(Vector3 neighbour)
    {
        Vector3Int offsetScreenCoord = Vector3Int.zero;
        switch (cameraController.currView)
        {
            case View.ISO:
                // In ISO, a left face adds (-1, -1), a top face adds (0, 2) and a back face adds
                // (1, -1). Every direction then gets z = -1. A mech on a parent's top at (4, 6,
                // 10) therefore reads (4, 8, 9).
                if (neighbour == Vector3.left) offsetScreenCoord = Vector3Int.left + Vector3Int.down;
                else if (neighbour == Vector3.up) offsetScreenCoord = Vector3Int.up * 2;
                else if (neighbour == Vector3.back) offsetScreenCoord = Vector3Int.right + Vector3Int.down;
                offsetScreenCoord.z = -1; // to make the mech to visual front of the block
                break;
            case View.FRONT:
                // Directions not listed for the current view give no x or y offset, so the mech
                // shares its parent's screen coordinate.
                if (neighbour == Vector3.left) offsetScreenCoord = Vector3Int.left;
                else if (neighbour == Vector3.up) offsetScreenCoord = Vector3Int.up;
                else if (neighbour == Vector3.right) offsetScreenCoord = Vector3Int.right;
                else if (neighbour == Vector3.down) offsetScreenCoord = Vector3Int.down;
                break;
            case View.LEFT:
                // In the LEFT view, world forward maps to screen left and world back maps to
                // screen right.
                if (neighbour == Vector3.forward) offsetScreenCoord = Vector3Int.left;
                else if (neighbour == Vector3.up) offsetScreenCoord = Vector3Int.up;
                else if (neighbour == Vector3.back) offsetScreenCoord = Vector3Int.right;
                else if (neighbour == Vector3.down) offsetScreenCoord = Vector3Int.down;
                break;
        }
        return screenCoord + offsetScreenCoord;
    }
    #endregion
}
