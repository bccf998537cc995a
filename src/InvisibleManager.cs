using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using OrthoIso;

/// <summary>
/// Decides which projectables are seen in the current view and moves the rest out of sight. In the
/// ISO view it also links blocks into a neighbour graph, checks it for impossible loops and places
/// each block next to a parent block.
/// </summary>
public class InvisibleManager : MonoBehaviour
{
    /// <summary>
    /// Starts true, so the first FixedUpdate projects once even before any event arrives.
    /// </summary>
    private bool _needUpdateInvisible = true;

    /// <summary>
    /// Everything taking part in projection. Projectables hidden by UpdateInvisible are also kept
    /// in hiddenSet, and hiddenSet is merged back before each fresh preparation.
    /// </summary>
    [HideInInspector] public HashSet<Projectable> projSet = new HashSet<Projectable>();
    private HashSet<Projectable> hiddenSet = new HashSet<Projectable>();
    private HashSet<Projectable> loopHeads = new HashSet<Projectable>();
    /// <summary>
    /// Keyed by screen x and y. Each entry holds the closest (smallest z) projectable at that cell,
    /// and a mover may take the place of a block.
    /// </summary>
    private Dictionary<Vector2, Projectable> blockDic = new Dictionary<Vector2, Projectable>();
    private List<Projectable> moverList = new List<Projectable>();
    private List<Projectable> mechList = new List<Projectable>();
    private List<Projectable> foliageList = new List<Projectable>();
    private List<Projectable> hintList = new List<Projectable>();
    private List<Projectable> collectibleList = new List<Projectable>();

    private static InvisibleManager instance;
    public static InvisibleManager Instance => instance;

    public CameraController cameraController;
    public PlayerController player;

    private bool _isChangingView = false;

    void Awake()
    {
        instance = this;
        // Needs a top-level object named "Root"; without one, Find returns null and this line
        // throws.
        var projs = GameObject.Find("/Root").GetComponentsInChildren<Projectable>();
        foreach (var proj in projs)
        {
            projSet.Add(proj);
        }
    }

    void Start()
    {
        if (cameraController == null)
        {
            cameraController = CameraController.Instance;
        }
        if (player == null)
        {
            player = PlayerController.Instance;
        }

        // A tween start or end, a player coordinate change and a map change each lead to a new
        // preparation.
        Events.ViewTweeningEvent.AddListener(OnViewChanging);
        Events.PlayerCoordChangeEvent.AddListener(PrepareInvisible);
        Events.MapChangeEvent.AddListener(PrepareInvisibleWithHiddenBlocks);
    }

    void OnDestroy()
    {
        Events.ViewTweeningEvent.RemoveListener(OnViewChanging);
        Events.PlayerCoordChangeEvent.RemoveListener(PrepareInvisible);
        Events.MapChangeEvent.RemoveListener(PrepareInvisibleWithHiddenBlocks);
    }

    /// <summary>
    /// This function is called when a view tweening starts or ends.
    /// </summary>
    /// <param name="startChanging"></param>
    void OnViewChanging(bool startChanging)
    {
        // While tweening, every hidden projectable is restored and reset, and updates stop, so the
        // tween shows whole meshes.
        if (startChanging)  // Changing from last view to next view
        {
            // reveal hidden blocks under the hidden set
            projSet.UnionWith(hiddenSet);
            hiddenSet.Clear();

            // safely reset all projectables to invisible
            foreach (var proj in projSet)
            {
                proj.ResetInvisible();
            }

            // move player mesh to its block surface
            if (player.currBlock != null)
            {
                // Keeps the player mesh on its block surface while the view turns.
                player.currBlock.myProj.MovePlayer(player);
            }

            // stop updating invisibles
            _needUpdateInvisible = false;

            _isChangingView = true;
        }
        else    // View change finished
        {
            // Both flags are cleared before preparing; PrepareInvisible sets _needUpdateInvisible
            // again at its end anyway.
            _needUpdateInvisible = true;

            _isChangingView = false;
            
            // update invisible when view is switched
            PrepareInvisible();
        }
    }

    /// <summary>
    /// Called when map changed, eg. when entering new level, or crush into a wall.
    /// Moves all hidden blocks back into the projection set before preparing again.
    /// </summary>
    public void PrepareInvisibleWithHiddenBlocks()
    { 
        // Move all temporarily invisible blocks back into projSet for projection
        projSet.UnionWith(hiddenSet);
        hiddenSet.Clear();

        // Prepare all blocks for updating invisibles
        PrepareInvisible();
    }

    /// <summary>
    /// Check and filter all projectables based on view status.
    /// This function will check the following cases:
    ///     - Hide the blocks that are overlapped with other blocks.
    ///     - Change mover projectable according to validation.
    ///     - Change mech projectable according to validation.
    ///     - Link neighbouring blocks in the top view.
    /// </summary>
    public void PrepareInvisible()
    {
        // Order matters here. Blocks fill blockDic first, because movers, mechs, collectibles and
        // the player checks below all look cells up in it. Movers come before ValidateAllBlocks so
        // they take part in the coverage test.
        blockDic.Clear();
        var currView = cameraController.currView;

        moverList.Clear();
        mechList.Clear();
        foliageList.Clear();
        hintList.Clear();
        collectibleList.Clear();

        // All blocks have to be prepared first.
        Vector3Int playerScreen = player.screenCoord;
        foreach (var proj in projSet)
        {
            // Each projectable goes only to the first list it matches. One that matches none is
            // neither reset nor placed.
            if (proj.isBlockButNotMover)
            {
                PrepareBlock(blockDic, proj, playerScreen);
            }
            else if (proj.myType == Projectable.MyProjType.MOVER)
            {
                moverList.Add(proj);
            }
            else if (proj.isMechButNotFoliage)
            {
                mechList.Add(proj);
            }
            else if (proj.myType == Projectable.MyProjType.FOLIAGE)
            {
                foliageList.Add(proj);
            }
            else if (proj.myType == Projectable.MyProjType.HINT)
            {
                hintList.Add(proj);
            }
            else if (proj.isCollectible)
            {
                collectibleList.Add(proj);
            }
        }
        
        foreach (var mover in moverList)
        {
            PrepareMover(mover);
        }

        if (currView == View.ISO)
        {
            ValidateAllBlocks();
        }
        ValidateCurrentBlock();

        foreach (var mech in mechList)
        {
            PrepareMech(mech);
        }
        foreach (var foliage in foliageList)
        {
            PrepareFoliages(foliage);
        }
        foreach (var hint in hintList)
        {
            PrepareHints(hint);
        }
        foreach (var collectible in collectibleList)
        {
            PrepareCollectible(collectible);
        }

        {
            // A block sharing the player's screen cell is marked behind when it is deeper. At
            // equal depth it counts as in front.
            Vector2 playerScreenKey = new Vector2(playerScreen.x, playerScreen.y);
            Projectable foundBlock = null;
            if ((foundBlock = TryGetBlock(playerScreenKey)) != null)
            {
                if (foundBlock.screenCoord.z > playerScreen.z)
                {
                    foundBlock.isBehindPlayer = true;
                }
                else
                {
                    foundBlock.isInFrontOfPlayer = true;
                }
            }
        }

        if (cameraController.currView == View.ISO)
        {
            foreach (var block in blockDic.Values)
            {
                Vector2 myDicKey = new Vector2(block.screenCoord.x, block.screenCoord.y);

                foreach (Vector2 offset in Utility.PotentialNeighbourOffset)
                {
                    Vector2 neighbourDicKey = offset + myDicKey;
                    if (blockDic.ContainsKey(neighbourDicKey))
                    {
                        Projectable neighbour = blockDic[offset + myDicKey];
                        // The x and y of realOffset equal the dictionary offset; only z carries
                        // new information.
                        var realOffset = neighbour.screenCoord - block.screenCoord;
                        if (IsNeighbour(block, neighbour, realOffset))
                        {
                            block.myNeighbours.Add(neighbour);
                        }
                    }
                }
            }

            // Remove player's next block if it is not projected
            if (!blockDic.Values.Contains(player.nextBlock?.myProj))
            {
                player.nextBlock = null;
            }
        }
        
        // The projection itself runs on the next FixedUpdate, and TryUpdateInvisible still waits
        // while the view is changing.
        _needUpdateInvisible = true;
    }

    /// <summary>
    /// To provide Optimization to the entire PrepareInvisible function.
    /// This is a slightly modified staircase algorithm.
    /// The idea is to make all blocks stay within a reasonable area, as well as
    /// having coveresing relationships between each projectables.
    /// 
    /// This function only covers Projectable blocks, and will assign a projectable
    /// to a dictionary based on its position.
    /// </summary>
    /// <param name="dic"> Target dictionary container. </param>
    /// <param name="block"> Target projectable being processed. </param>
    /// <param name="playerScreen"> The player block's position. Used for updating invisibles </param>
    private void PrepareBlock(Dictionary<Vector2, Projectable> dic, Projectable block, Vector3 playerScreen)
    {
        // The smaller z is closer and wins the cell; on equal depth the block stored first keeps
        // it. Example: stored z 5, new z 3, so the new block shows and the old one is hidden.
        // Inactive blocks never enter the dictionary.
        block.ResetProperty();
        if (block.gameObject.activeInHierarchy == false)    // Object deactivated
        {
            block.isVisible = false;
            return;
        }
        Vector3 blockScreen = block.screenCoord;
        Vector2 blockDicKey = new Vector2(blockScreen.x, blockScreen.y);
        if (dic.ContainsKey(blockDicKey) == false)
        {
            dic[blockDicKey] = block;
            block.isVisible = true;
        }
        else
        {
            Projectable oldBlock = dic[blockDicKey];
            float oldDepth = oldBlock.screenCoord.z;
            if (oldDepth > blockScreen.z)
            {
                oldBlock.isVisible = false;
                block.isVisible = true;
                dic[blockDicKey] = block;
            }
            else
            {
                block.isVisible = false;
            }
        }
    }

    /// <summary>
    /// Prepare mover projectables. Call this function before updating all projectables.
    /// This function has two parts:
    ///     1. Find the blocks that are covered by movers and change associated boolean values.
    ///     2. Add movers to blocks derectory.
    /// </summary>
    /// <param name="mover"></param>
    private void PrepareMover(Projectable mover)
    {
        // A mover wins only when strictly closer than whatever holds the cell, possibly an earlier
        // mover, and it records the block it covers. At equal or greater depth the mover is
        // hidden. An empty cell goes to the mover.
        mover.ResetProperty();
        Vector2 blockDicKey = new Vector2(mover.screenCoord.x, mover.screenCoord.y);
        Projectable foundBlock = null;
        if ((foundBlock = TryGetBlock(blockDicKey)) != null)
        {
            if (foundBlock.screenCoord.z > mover.screenCoord.z)
            {
                mover.coveredByMe = foundBlock;
                blockDic[blockDicKey] = mover;
            }
            else
            {
                mover.isVisible = false;
            }
        }
        else
        {
            blockDic[blockDicKey] = mover;
        }
    }

    /// <summary>
    /// The checks run in order, and each early return leaves the visibility set so far. A carried
    /// parent skips all further checks. IsCoveringBlock returning false means it has already hidden
    /// the mech.
    /// </summary>
    private void PrepareMech(Projectable mech)
    {
        // do not project mech in invisible sides
        mech.ResetProperty();
        if (Quad.GetQuadFacingByUp(mech.transform.up, cameraController.currView) == QuadFacing.BACK)
        {
            mech.isVisible = false;
            return;
        }

        // parentProjectable is dereferenced here, so every mech must have one.
        if (mech.parentProjectable.myType == Projectable.MyProjType.CARRY 
            && mech.parentProjectable.myCarry.isCarried)
        {
            return;
        }

        if (IsCoveringBlock(mech) == false)
        {
            return;
        }

        if (cameraController.currView == View.ISO
            && mech.parentProjectable.isVisible == false)
        {
            mech.isVisible = false;
            return;
        }


        // A mech whose parent is not drawn from the dictionary but is still in projSet is flagged
        // to be projected on its own.
        if (mech.isVisible && !blockDic.ContainsValue(mech.parentProjectable) && projSet.Contains(mech.parentProjectable))
        {
            mech.needToProjectMech = true;
        }
    }

    private void PrepareFoliages(Projectable foliage)
    {
        foliage.ResetProperty();
    }

    private void PrepareHints(Projectable hint)
    {
        hint.ResetProperty();
    }

    private void PrepareCollectible(Projectable collectible)
    {
        collectible.ResetProperty();
        // Looks for the block under the collectible: one row down in side views and two in ISO,
        // where blocks stack two rows apart. Example: a collectible at (4, 7) in ISO looks at (4,
        // 5). If nothing is found, parentBlock keeps its previous value.
        var collScreen = new Vector2(collectible.screenCoord.x, collectible.screenCoord.y);

        if ((cameraController.currView != View.ISO))
        {
            collScreen.y -= 1;
        }
        else
        {
            collScreen.y -= 2;
        }
        Projectable foundBlock = null;
        if ((foundBlock = TryGetBlock(collScreen)) != null)
        {
            collectible.myCollectible.parentBlock = foundBlock;
        }
    }

    /// <summary>
    /// If the player's cell holds a closer block than the player's own, the ISO view moves the
    /// player onto that closer block. Side views instead put the player's block back into the cell
    /// so it is drawn. Equal depth changes nothing.
    /// </summary>
    private void ValidateCurrentBlock()
    {
        if (player.currBlock == null)
            return;
        
        var proj = player.currBlock.myProj;

        Vector3 blockScreen = proj.screenCoord;
        Vector2 blockDicKey = new Vector2(blockScreen.x, blockScreen.y);

        if (blockDic.ContainsKey(blockDicKey) == true)
        {
            Projectable oldBlock = blockDic[blockDicKey];
            float oldDepth = oldBlock.screenCoord.z;
            if (oldDepth < blockScreen.z)
            {
                
                if (cameraController.currView == View.ISO)
                {
                    player.currBlock = oldBlock.myBlock;
                }
                else
                {
                    blockDic[blockDicKey] = proj;
                }
            }
        }
    }

    private void ValidateAllBlocks()
    {
        if (cameraController.currView != View.ISO)
        {
            return;
        }
        HashSet<Projectable> tmpdelete = new HashSet<Projectable>();

        // Each closer block at an offset from OffsetValidationDic adds that offset's vector. A
        // block is hidden only when all three components reach 1, meaning it is covered along
        // every axis.
        foreach (var proj in blockDic.Values)
        {
            Vector3 tmpVal = Vector3.zero;
            Vector2 coord = new Vector2(proj.screenCoord.x, proj.screenCoord.y);
            foreach (var couple in Utility.OffsetValidationDic)
            {
                Vector2 offset = couple.Key;
                Projectable neighbour = TryGetBlock(coord + offset);
                if (neighbour != null)
                {
                    if (neighbour.screenCoord.z < proj.screenCoord.z)
                    {
                        tmpVal += couple.Value;
                    }
                }
            }
            if (tmpVal.x >= 1 && tmpVal.y >= 1 && tmpVal.z >= 1)
            {
                tmpdelete.Add(proj);
                proj.isVisible = false;
            }
        }
        // Removal waits until the loop is over because blockDic.Values is being enumerated; this
        // builds a new dictionary without the covered entries.
        blockDic = blockDic.Except(blockDic.Where(pair => tmpdelete.Contains(pair.Value))).ToDictionary(t => t.Key, t => t.Value);
    }

    /// <summary>
    /// Returns null for an empty cell.
    /// </summary>
    public Projectable TryGetBlock(Vector2 key)
    {
        if (blockDic.ContainsKey(key))
            return blockDic[key];
        else
            return null;
    }

    // checks if this proj is covered by a block outside the top view
    private bool IsCoveringBlock(Projectable proj, bool needToSetInvisible = true)
    {
        // Only acts in side views; in ISO it always returns true. A false return means the mech
        // was hidden and PrepareMech should stop.
        Vector2 projScreenCoord = new Vector2(proj.screenCoord.x, proj.screenCoord.y);
        Projectable coveringBlock = TryGetBlock(projScreenCoord);

        if (coveringBlock != null && cameraController.currView != View.ISO)
        {
            Vector2 screenCoord = new Vector2(coveringBlock.screenCoord.x, coveringBlock.screenCoord.y);

            //keeps current block when more than one overlap
            if (coveringBlock.isBlockButNotMover)
            {
                // project this block to replace old one
                if (coveringBlock.screenCoord.z > proj.screenCoord.z && screenCoord != projScreenCoord)
                {
                    proj.coveredByMe = coveringBlock;
                    blockDic.Remove(projScreenCoord);
                    return true;
                }
                else if (coveringBlock.willCoverMech && coveringBlock.screenCoord.z < proj.screenCoord.z && needToSetInvisible && coveringBlock.GetInstanceID() != proj.parentProjectable?.GetInstanceID())
                { 
                    proj.isVisible = false;
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The offset is neighbour minus block in screen coordinates. Only x offsets of -1, 0 and 1 can
    /// link two blocks, and for x = ±1 only y = ±1 or ±3.
    /// </summary>
    private bool IsNeighbour(Projectable block, Projectable neighbour, Vector3Int offset)
    {
        switch (offset.x)
        {
            case 1:
            case -1:
                //側面食 (or special diagonal x direction)(++-)||更側面食
                if (Mathf.Abs(offset.y) == 3)
                {
                    // Checks for potential blocking block
                    Vector2 potDicKey = new Vector2(block.screenCoord.x + offset.x, block.screenCoord.y + (offset.y > 0 ? 1 : -1));
                    Vector2 trapDicKey = new Vector2(block.screenCoord.x, block.screenCoord.y + (offset.y > 0 ? 2 : -2));

                    Projectable potentialBlocker = null;

                    if (blockDic.ContainsKey(potDicKey))
                    {
                        // potential blocker is closer than block but not neighbour is closer: 
                        //   not our neighbour
                        potentialBlocker = blockDic[potDicKey];
                        if ((block.screenCoord.z < potentialBlocker.screenCoord.z && potentialBlocker.screenCoord.z < neighbour.screenCoord.z) ||
                            (neighbour.screenCoord.z < potentialBlocker.screenCoord.z && potentialBlocker.screenCoord.z < block.screenCoord.z))
                            return false;
                    }

                    if (blockDic.ContainsKey(trapDicKey))
                    {
                        // trap block is closer than block but not neighbour is closer: 
                        //   not our neighbour
                        potentialBlocker = blockDic[trapDicKey];
                        if ((block.screenCoord.z < potentialBlocker.screenCoord.z && potentialBlocker.screenCoord.z < neighbour.screenCoord.z) ||
                            (neighbour.screenCoord.z < potentialBlocker.screenCoord.z && potentialBlocker.screenCoord.z < block.screenCoord.z))
                            return false;
                    }

                    return true;
                }
                //側面右上食 or special diagonal x direction
                else if (offset.y == 1)
                {
                    // Cut when the block two rows up is closer than the neighbour but deeper than
                    // this block.
                    if (offset.z > 0) //if player is deeper
                    {
                        Vector2 widthOffsetDicKey = new Vector2(block.screenCoord.x, block.screenCoord.y + 2);

                        Projectable widthOffsetBlock = null;
                        //search for block on top, if depth is smaller than this block, it covers this.
                        if (blockDic.ContainsKey(widthOffsetDicKey))
                        {
                            widthOffsetBlock = blockDic[widthOffsetDicKey];
                            if (block.screenCoord.z < widthOffsetBlock.screenCoord.z)
                            {
                                //and if the top block is still closer than n, make n not n.
                                if (widthOffsetBlock.screenCoord.z < neighbour.screenCoord.z)
                                    return false;
                            }
                        }
                    }
                    return true;
                }
                //側面右下食 or special diagonal x direction
                else if (offset.y == -1)
                {
                    // Cut when the block at the diagonal cell one row up is deeper than the
                    // neighbour but closer than this block.
                    if (offset.z < 0) //if player is deeper
                    {
                        Vector2 depthOffsetDicKey = new Vector2(block.screenCoord.x + offset.x, block.screenCoord.y + 1);

                        Projectable depthOffsetBlock = null;
                        //search for block on top, if depth is smaller than this block, it covers this.
                        if (blockDic.ContainsKey(depthOffsetDicKey))
                        {
                            depthOffsetBlock = blockDic[depthOffsetDicKey];
                            if (block.screenCoord.z > depthOffsetBlock.screenCoord.z)
                            {
                                //and if the top block is still closer than n, make n not n.
                                if (depthOffsetBlock.screenCoord.z > neighbour.screenCoord.z)
                                    return false;
                            }
                        }
                    }
                    return true;
                }
                return false;
            case 0: // block with z/depth offset
                if (offset.y == 0) //if they are at the same depth, must not be neighbour
                    return false;
                // A step of two rows links only when the depth goes the other way: up with z not
                // increasing, or down with z not decreasing.
                if (offset.y == 2 && offset.z > 0) //if player is standing "under" a higher block, they must not be neighbour
                    return false;
                if (offset.y == -2 && offset.z < 0) //if player is standing "above" a lower block, they must not be neighbour
                    return false;
                return true;

            default:
                return false;

        }
    }


    void FixedUpdate()
    {
        // Deferring to FixedUpdate folds several preparations in one step into a single
        // UpdateInvisible.
        TryUpdateInvisible();
    }

    void TryUpdateInvisible()
    {
        if (_needUpdateInvisible && !_isChangingView)
        {
            // Cleared before running, so a preparation triggered during the update schedules
            // another pass.
            _needUpdateInvisible = false;
            // Update invisibles again
            UpdateInvisible();
        }
    }


    public void UpdateInvisible()
    {
        //check which obj that should be projected in mapping mode
        //i.e. set these objects to visible
        var enableMoverMech = mechList
            .Where(mech => mech.isVisible);
            
        var enableCollectible = collectibleList
            .Where(collectible => collectible.isVisible);

        // Hints are always included, whatever their visibility.
        var canSeeProj = blockDic.Values
            .Union(enableMoverMech)
            .Union(hintList);


        //make these objects to black holes that shouldnt be seen
        foreach (Projectable block in projSet.Except(canSeeProj)
            .Where(hide => hide.isVisible == false))
        {
            block.MoveMeshToInfinity();
            hiddenSet.Add(block);
        }


        View currView = cameraController.currView;
        switch (currView)
        {
            case View.LEFT:
            case View.FRONT:
                if (player.currBlock != null)
                {
                    player.currBlock.myProj.ResetInvisible();
                    player.currBlock.myProj.MovePlayer(player);
                }

                Vector3 playerScreen = player.screenCoord;
                // Depth is truncated to an int for ProjectInvisible.
                int playerScreenDepth = (int)playerScreen.z;


                foreach (var block in blockDic.Values)
                {
                    block.ShowMesh();
                    block.ProjectInvisible(playerScreenDepth);
                }
                foreach (var mover in enableMoverMech)
                {
                    mover.ShowMesh();
                    mover.ProjectInvisible(playerScreenDepth);
                }

                foreach (var collectible in enableCollectible)
                {
                    collectible.ProjectInvisible();
                }
                break;
            case View.ISO:
                // nextBlock is preferred over currBlock. nextPotentialBlock is promoted after this
                // capture, so it first takes effect on the following update.
                var currBlockSave = player.nextBlock?.myProj ?? player.currBlock?.myProj;
                var prevBlockSave = player.prevBlock?.myProj;
                Vector3 playerScreenCoord = player.screenCoord;

                int playerDepth = player.screenCoord.z;

                if (player.nextPotentialBlock != null)
                {
                    player.nextBlock = player.nextPotentialBlock;
                    player.nextPotentialBlock = null;
                }

                // Get block based possible nextBlock, if player currBlock is void.
                if (currBlockSave == null)
                {
                    // only check for down block's to see if it exists
                    currBlockSave = TryGetBlock(new Vector2(playerScreenCoord.x, playerScreenCoord.y - 2));



                    if (currBlockSave != null)
                    {
                        // prevBlock must be set whenever this runs. A block that is an ordinary
                        // neighbour of prevBlock is dropped here, so only jump targets remain.
                        Vector3Int diffCoord = currBlockSave.screenCoord - player.prevBlock.myProj.screenCoord;
                        // check if normal neighbor
                        if (Utility.PotentialNeighbourOffset.Contains(new Vector2(diffCoord.x, diffCoord.y)))
                        {
                            currBlockSave = null;
                        }
                    }


                    // check if the player can really jump onto the block
                    if (currBlockSave != null)
                    {
                        Vector3 playerAccMovement = player.transform.position - prevBlockSave.transform.position;
                        // prevBlockSave is dereferenced the same way. A direction of 0 skips the
                        // jump check and keeps the block.
                        int movingDirection = GetPlayerMovingDirection(playerAccMovement);
                        if (movingDirection != 0 && !ValidateJumpingBlock(currBlockSave, prevBlockSave, movingDirection, playerDepth))
                        {
                            currBlockSave = null;
                        }
                    }
                }
                // If the player is really standing on a block.
                if (currBlockSave != null)
                {
                    //search for closest neighbours of block from top

                    //use dfs to lookup the first block visible in view of the player.
                    //the first block that the projectables looks to should be its parent to prevent
                    //flickering of the projectable position.
                    System.Collections.Generic.LinkedList<KeyValuePair<Projectable, HashSet<Projectable>>> stack = new System.Collections.Generic.LinkedList<KeyValuePair<Projectable, HashSet<Projectable>>>();
                    HashSet<Projectable> visited = new HashSet<Projectable>();
                    HashSet<Projectable> unvisited = new HashSet<Projectable>(blockDic.Values);
                    System.Collections.Generic.LinkedList<Projectable> tmpLoopList = new System.Collections.Generic.LinkedList<Projectable>();

                    Projectable currBlock = null;
                    HashSet<Projectable> parent = null;
                    KeyValuePair<Projectable, HashSet<Projectable>> pair;
                    
                    bool impossibleLoopFound = false;
                    do
                    {
                        // cursor points to first unvisited block
                        currBlock = unvisited.First();
                        parent = new HashSet<Projectable>();
                        pair = new KeyValuePair<Projectable, HashSet<Projectable>>(currBlock, parent);
                        visited.Add(currBlock);
                        stack.AddLast(pair);
                        while (stack.Count != 0 && !impossibleLoopFound)
                        {
                            pair = stack.Last();
                            currBlock = pair.Key;
                            parent = pair.Value;
                            foreach (Projectable neighbour in currBlock.myNeighbours)
                            {
                                if (!parent.Contains(neighbour))
                                {
                                    parent.Add(neighbour);
                                    // Reaching a visited neighbour closes a loop. The walk back
                                    // down the stack collects the loop. If the neighbour is not on
                                    // the stack, the foreach simply ends.
                                    if (visited.Contains(neighbour))
                                    {
                                        // neighbor has visited before, loop detection hit at neighbour node
                                        tmpLoopList.Clear();

                                        // rollback nodes in a queue-like structure until neightbor node is 
                                        // at first
                                        System.Collections.Generic.LinkedListNode<KeyValuePair<Projectable, HashSet<Projectable>>> stackNode = stack.Last;
                                        while (stackNode.Value.Key != neighbour)
                                        {
                                            tmpLoopList.AddFirst(stackNode.Value.Key);

                                            //one step back
                                            stackNode = stackNode.Previous;
                                            if (stackNode == null)
                                                break;
                                        }
                                        if (stackNode == null) { break; }
                                        tmpLoopList.AddFirst(stackNode.Value.Key);

                                        System.Collections.Generic.LinkedListNode<Projectable> tmpLoopNode = tmpLoopList.First;
                                        System.Collections.Generic.LinkedListNode<Projectable> tmpLoopNodeNext = tmpLoopNode.Next;
                                        int tmpMergeDir = 0;
                                        // Each step adds to tmpMergeDir: ±1 for a y step of ±3,
                                        // and for a y step of ±1 the sign of its z change.
                                        // Example: y steps +3, +1 (z up), -3 and -1 (z up) give 1
                                        // + 1 - 1 + 1 = 2, so the loop is impossible.
                                        while (tmpLoopNodeNext != null)
                                        {
                                            var diff = tmpLoopNodeNext.Value.screenCoord - tmpLoopNode.Value.screenCoord;
                                            // segment of 4 blocks on the left wall count to tmp
                                            if (diff.y == 3)
                                            {
                                                tmpMergeDir++;
                                            }
                                            // segment of 4 blocks on the right wall count to tmp
                                            else if (diff.y == -3)
                                            {
                                                tmpMergeDir += -1;
                                            }
                                            // Top Blocks stairs count to tmp
                                            else if (diff.y == 1 || diff.y == -1)
                                            {
                                                tmpMergeDir += diff.z > 0 ? 1 : -1;
                                            }

                                            // iterate...
                                            tmpLoopNode = tmpLoopNodeNext;
                                            tmpLoopNodeNext = tmpLoopNode.Next;
                                        }
                                        // edge node to first node closure
                                        var tmpDiffEnd = tmpLoopList.First.Value.screenCoord - tmpLoopNode.Value.screenCoord;
                                        if (tmpDiffEnd.y == 3)
                                        {
                                            tmpMergeDir++;
                                        }
                                        else if (tmpDiffEnd.y == -3)
                                        {
                                            tmpMergeDir += -1;
                                        }
                                        else if (tmpDiffEnd.y == 1 || tmpDiffEnd.y == -1)
                                        {
                                            tmpMergeDir += tmpDiffEnd.z > 0 ? 1 : -1;
                                        }

                                        // if not impossible loop (Merge seg cannot be long)
                                        if (tmpMergeDir == 0)
                                        {
                                            break;  // <-- break "foreach"
                                        }

                                        // impossible loop
                                        impossibleLoopFound = true;
                                        foreach (Projectable proj in tmpLoopList)
                                        {
                                            proj.isInImpossibleLoop = true;
                                        }
                                        break;  // <-- -> stack while End
                                    }
                                    else
                                    {
                                        // in good cases
                                        // keep scanning :) 
                                        

                                        visited.Add(neighbour);
                                        // Pushes at most one neighbour per pass; the current block
                                        // stays underneath and is resumed later.
                                        stack.AddLast(new KeyValuePair<Projectable, HashSet<Projectable>>(neighbour, new HashSet<Projectable> { currBlock }));
                                        break;  // <-- Spread search! 
                                    }
                                }
                            }
                            // The current block is popped only when this pass pushed nothing.
                            if (stack.Count > 0)
                            {
                                if (stack.Last().Key == currBlock)
                                    stack.RemoveLast();
                            }
                        }

                        
                        // Restarts from any block not yet reached, so separate groups are searched
                        // too.
                        unvisited = new HashSet<Projectable>(blockDic.Values.Except(visited));
                    } while (unvisited.Count != 0 && !impossibleLoopFound);
                    

                    
                    // Reset invisibles from this part
                    foreach (Projectable proj in canSeeProj)
                    {
                        // Every visible projectable is reset before the breadth-first placement
                        // below.
                        proj.ResetInvisible();
                    }


                    //try to project blocks
                    HashSet<Projectable> tmpVisited = new HashSet<Projectable>();
                    // Breadth-first placement from the player's block. Each block is placed next
                    // to the first parent that reaches it, and that parent is recorded in
                    // myNeighbourParents. Blocks out of reach start a new search from an arbitrary
                    // remaining block.
                    HashSet<Projectable> unTmp = new HashSet<Projectable>(blockDic.Values);
                    Queue<Projectable> queue = new Queue<Projectable>();
                    Projectable tmpBlock = currBlockSave;
                    Projectable tmpParent = null;
                    Vector3 projPos = Vector3.negativeInfinity;
                    bool moveTop;
                    bool moveLeft;
                    bool moveFront;
                    bool moveForward;

                    do
                    {
                        if (tmpBlock == null)
                        {
                            // find another parent
                            tmpBlock = unTmp.First();
                        }

                        tmpVisited.Add(tmpBlock);
                        queue.Enqueue(tmpBlock);
                        while (queue.Count != 0)
                        {
                            tmpBlock = queue.Dequeue();
                            
                            foreach (Projectable neighbour in tmpBlock.myNeighbours)
                            {
                                //if visited in this while enumeration
                                if (!tmpVisited.Contains(neighbour) &&
                                    blockDic.Values.Contains(neighbour))
                                {
                                    // Parent block
                                    projPos = IsoProjectionPos(neighbour, tmpBlock);
                                    
                                    if (projPos != Vector3.negativeInfinity &&
                                        IsoCanProjectToParent(neighbour, tmpBlock, projPos, out moveTop, out moveFront, out moveLeft, out moveForward))
                                    {
                                        neighbour.ProjectInvisible(projPos, moveTop, moveFront, moveLeft);
                                        neighbour.myProjectPos = projPos;
                                        tmpVisited.Add(neighbour);
                                        queue.Enqueue(neighbour);
                                        neighbour.myNeighbourParents.Add(tmpBlock);
                                    }
                                }
                                else if (!tmpBlock.myNeighbourParents.Contains(neighbour) &&
                                    neighbour.myNeighbourParents.Count == 1)
                                {
                                    // dead end, only check if not top (from its parent), 
                                    //  not top (from the dead end block) 
                                    //  neighbor is not between high and low

                                    tmpParent = neighbour.myNeighbourParents.First();
                                    // Without a top-quad link, it goes on only when the
                                    // neighbour's y lies strictly between tmpBlock's and its first
                                    // parent's. Example: y 4 between 2 and 6 gives 2 × -2 < 0.
                                    if (!(TopQuadConnected(neighbour, tmpParent) ||
                                        TopQuadConnected(neighbour, tmpBlock)))
                                    {
                                        int diff1 = neighbour.screenCoord.y - tmpBlock.screenCoord.y;
                                        int diff2 = neighbour.screenCoord.y - tmpParent.screenCoord.y;
                                        if (diff1 * diff2 >= 0)
                                            continue;
                                    }
                                    if ((projPos = IsoProjectionPos(neighbour, tmpBlock)) != Vector3.negativeInfinity)
                                    {
                                        Utility.WorldToScreen(projPos);
                                        Utility.WorldToScreen(neighbour.myProjectPos);
                                        // A new position is applied only when it differs from the
                                        // recorded one.
                                        if (IsoCanProjectToParent(neighbour, tmpBlock, projPos, out moveTop, out moveFront, out moveLeft, out moveForward) &&
                                            projPos != neighbour.myProjectPos)
                                        {
                                            neighbour.ProjectInvisible(projPos, moveTop, moveFront, moveLeft, tmpBlock);

                                            neighbour.myNeighbourParents.Add(tmpBlock);
                                        }
                                    }
                                }
                            }
                        }
                        
                        unTmp = new HashSet<Projectable>(blockDic.Values.Except(tmpVisited));
                        tmpBlock = null;
                    }
                    while (unTmp.Count != 0);

                    // The player is placed after all blocks, onto the block it stands on.
                    currBlockSave.MovePlayer(player);


                    //use visible to project movers onto blocks
                    foreach (var mech in mechList)
                    {
                        if (mech.isVisible == false)
                            continue;
                        Vector3 worldDir;

                        // Each visible mech is pushed half a unit out along its parent's face
                        // direction. Faces other than front, left and top are skipped. The mech
                        // must have a parent transform.
                        switch (Quad.GetQuadByUp(mech.transform.parent.up))
                        {
                            case QuadDir.FRONT:
                                worldDir = new Vector3(0.0f, 0, -0.5f);
                                break;
                            case QuadDir.LEFT:
                                worldDir = new Vector3(-0.5f, 0, 0f);
                                break;
                            case QuadDir.TOP:
                                worldDir = new Vector3(0.0f, 0.5f, -0f);
                                break;
                            default:
                                continue;
                        }

                        mech.ProjectInvisible(worldDir);
                    }


                    foreach (var hint in hintList)
                    {
                        hint.ProjectInvisible(playerDepth);
                    }

                    foreach (var collectible in enableCollectible)
                    {
                        collectible.ProjectInvisible();
                    }

                    // nextBlock is used only for one ISO update.
                    if (player.nextBlock != null)
                    {
                        player.nextBlock = null;
                    }

                }
                break;
        }
        // Raised after every update, including ISO passes where no standing block was found and
        // nothing was projected.
        Events.ProjectionCompleteEvent.Invoke();
    }

    /// <summary>
    /// Checks whether two blocks are diagonal neighbours whose top quads are connected.
    /// </summary>
    private bool TopQuadConnected(Projectable block1, Projectable block2)
    {
        Vector3Int projScreenPos = block1.screenCoord;
        Vector3Int parentScreenPos = block2.screenCoord;

        // Linked diagonally: x differs by 1, with y one up and deeper, or y one down and closer.
        Vector3Int offset = projScreenPos - parentScreenPos;
        if ((offset.x == -1 && offset.y == 1 && offset.z > 0) ||
            (offset.x == 1 && offset.y == 1 && offset.z > 0) ||
            (offset.x == -1 && offset.y == -1 && offset.z < 0) ||
            (offset.x == 1 && offset.y == -1 && offset.z < 0)
            )
        {
            return true;

        }

        return false;

    }

    /// <summary>
    /// Get projection position of a block next to its parent
    /// </summary>
    /// <param name="block"> projected block </param>
    /// <param name="parent"> parent </param>
    /// <returns></returns>
    private Vector3 IsoProjectionPos(Projectable block, Projectable parent)
    {
        // The result is the centre of the chosen parent quad, pulled 0.45 against that quad's up
        // vector, then shifted one unit toward the block. negativeInfinity is returned for x
        // offsets beyond ±1 (with a log), and silently for x = ±1 with y other than ±1 or ±3.
        int xoffset = block.screenCoord.x - parent.screenCoord.x;
        int yoffset = block.screenCoord.y - parent.screenCoord.y;
        int zoffset = block.screenCoord.z - parent.screenCoord.z;
        Quad parentQuad;
        Vector3 pos = Vector3.negativeInfinity;
        bool moveForward = false;
        
        switch (xoffset)
        {
            case 1:
                if (yoffset == 3) //seitenfahrt<<
                {
                    parentQuad = parent.myBlock.GetQuad(QuadDir.TOP);
                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + Vector3.right + Vector3.up; 
                    moveForward = true;
                }
                else if (yoffset == -3) //seitenfahrt<
                {
                    parentQuad = parent.myBlock.GetQuad(QuadDir.FRONT);
                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + Vector3.down + Vector3.back;
                }
                else if (yoffset == 1)  //nicht schwierig
                {
                    moveForward = zoffset > 0;
                    if (moveForward)
                    {
                        parentQuad = parent.myBlock.GetQuad(QuadDir.RIGHT);
                    }
                    else
                    {
                        Quad parentFront = parent.myBlock.GetQuad(QuadDir.FRONT);
                        Quad parentTop = parent.myBlock.GetQuad(QuadDir.TOP);
                        // The closer of the top and front quads is used, with the top winning a
                        // tie.
                        parentQuad = parentTop.screenCoord.z <= parentFront.screenCoord.z ? parentTop : parentFront;
                    }

                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + (moveForward ? Vector3.right : Vector3.up + Vector3.back);

                }
                else if (yoffset == -1) //normale diagonal bewegen
                {
                    moveForward = zoffset > 0;
                    if (moveForward)
                    {
                        parentQuad = parent.myBlock.GetQuad(QuadDir.RIGHT);
                    }
                    else
                    {
                        Quad parentFront = parent.myBlock.GetQuad(QuadDir.FRONT);
                        Quad parentTop = parent.myBlock.GetQuad(QuadDir.TOP);
                        parentQuad = parentTop.screenCoord.z <= parentFront.screenCoord.z ? parentTop : parentFront;
                    }
                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + (moveForward ? Vector3.right + Vector3.down : Vector3.back);
                }
                
                break;
            case 0: // x-Offset know to be 0 --> y,z!
                // Negative y uses the bottom quad and moves down; otherwise the back quad and up.
                // A y of 0 takes the back branch, but IsNeighbour never links such pairs.
                moveForward = yoffset < 0;
                parentQuad = parent.myBlock.GetQuad(moveForward ? QuadDir.BOTTOM : QuadDir.BACK);
                pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                    + (moveForward ? Vector3.down : Vector3.up);
                break;
            case -1:
                if (yoffset == 3) //seitenfahrt<<
                {
                    parentQuad = parent.myBlock.GetQuad(QuadDir.TOP);
                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + Vector3.up + Vector3.forward;
                    moveForward = true;
                }
                else if (yoffset == -3) //seitenfahrt<
                {
                    parentQuad = parent.myBlock.GetQuad(QuadDir.LEFT);
                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + Vector3.left + Vector3.down;
                }
                else if (yoffset == 1)  //nicht schwierig
                {
                    moveForward = zoffset > 0;
                    if (moveForward)
                    {
                        parentQuad = parent.myBlock.GetQuad(QuadDir.BACK);
                    }
                    else
                    {
                        Quad parentLeft = parent.myBlock.GetQuad(QuadDir.LEFT);
                        Quad parentTop = parent.myBlock.GetQuad(QuadDir.TOP);
                        parentQuad = parentTop.screenCoord.z <= parentLeft.screenCoord.z ? parentTop : parentLeft;
                    }

                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + (moveForward ? Vector3.forward : Vector3.left + Vector3.up);
                }
                else if (yoffset == -1) //normale diagonal bewegen
                {
                    moveForward = zoffset > 0;
                    if (moveForward)
                    {
                        parentQuad = parent.myBlock.GetQuad(QuadDir.BACK);
                    }
                    else
                    {
                        Quad parentLeft = parent.myBlock.GetQuad(QuadDir.LEFT);
                        Quad parentTop = parent.myBlock.GetQuad(QuadDir.TOP);
                        parentQuad = parentTop.screenCoord.z <= parentLeft.screenCoord.z ? parentTop : parentLeft;
                    }
                    pos = parentQuad.transform.TransformPoint(parentQuad.boxCollider.center) - (parentQuad.transform.up * 0.45f)
                        + (moveForward ? Vector3.down + Vector3.forward : Vector3.left);
                }
                break;
            default:
                pos = Vector3.negativeInfinity;
                Debug.LogError(string.Format("{0}. Me: {1}. Parent: {2}.", "Projection ERROR: Parent too far away in x-axis.", block.name, parent.name));
                break;

        }
        return pos;
    }


    /// <summary>
    /// Try to Ensure that a segment between two blocks are correct. Eg. checking which blocks are crossed
    /// by a given cube-like projection, and check which ones can be projected and which ones cannot,
    /// saving them into bool values.
    /// </summary>
    /// <param name="block"></param>
    /// <param name="parent"></param>
    /// <param name="newPos"></param>
    /// <param name="canMoveTop"></param>
    /// <param name="canMoveFront"></param>
    /// <param name="canMoveLeft"></param>
    /// <param name="moveForward"></param>
    /// <returns></returns>
    private bool IsoCanProjectToParent(Projectable block, Projectable parent, Vector3 newPos, out bool canMoveTop, out bool canMoveFront, out bool canMoveLeft, out bool moveForward)
    {
        // Every flag starts true. Each block crossed on the way to newPos clears the flags for the
        // axes its OffsetValidationDic vector marks. This method always returns true; the outcome
        // is in the out flags.
        canMoveFront = true;
        canMoveLeft = true;
        canMoveTop = true;
        moveForward = false;

        Vector2 projScreenCoord = new Vector2(block.screenCoord.x, block.screenCoord.y);
        Vector3 screenNewPos = Utility.WorldToScreen(newPos);
        moveForward = screenNewPos.z < block.screenCoord.z;

        //go along to the block and check if anything is there
        {
            foreach (var offset in Utility.OffsetValidationDic)
            {
                Vector2 testKey = projScreenCoord + offset.Key;
                Projectable testProj = TryGetBlock(testKey);
                if (testProj != null)
                {
                    if (ProjectThrough(block, screenNewPos, testProj, offset.Key))
                    {
                        //block behind move collision
                        canMoveTop = canMoveTop && (offset.Value.x == 0);
                        canMoveLeft = canMoveLeft && (offset.Value.y == 0);
                        canMoveFront = canMoveFront && (offset.Value.z == 0);
                    }

                }

            }
        }
        return true;
    }

    bool ProjectThrough(Projectable block, Vector3 newPos, Projectable b, Vector2 offset)
    {
        // if testing block is closer than cuurent one, then we will try to move backwards instead of forwards.
        // closer means depth is smaller
        bool moveForward = b.screenCoord.z < block.screenCoord.z;

        if (offset == Vector2.up * 2) //one top block
        {
            Vector3 lBlock = b.myBlock.GetQuad(QuadDir.LEFT).screenCoord;
            Vector3 fBlock = b.myBlock.GetQuad(QuadDir.FRONT).screenCoord;

            // True when the move spans the face depths of b. Example: block z 6, faces at z 4 and
            // 5, newPos z 3 going forward: 6 >= 5 and 3 <= 4, so b is crossed.
            if (moveForward) { return block.screenCoord.z >= Mathf.Max(lBlock.z, fBlock.z) && newPos.z <= Mathf.Min(lBlock.z, fBlock.z); }
            else { return block.screenCoord.z <= Mathf.Min(lBlock.z, fBlock.z) && newPos.z >= Mathf.Max(lBlock.z, fBlock.z); }
        }
        else if (offset == Vector2.left + Vector2.up) //one front top block
        {
            Vector3 fBlock = b.myBlock.GetQuad(QuadDir.FRONT).screenCoord;

            if (moveForward) { return block.screenCoord.z >= fBlock.z && newPos.z <= fBlock.z; }
            else { return block.screenCoord.z <= fBlock.z && newPos.z >= fBlock.z; }
        }
        else if (offset == Vector2.left + Vector2.down) //one front bottom block
        {
            Vector3 tBlock = b.myBlock.GetQuad(QuadDir.TOP).screenCoord;
            Vector3 fBlock = b.myBlock.GetQuad(QuadDir.FRONT).screenCoord;

            if (moveForward) { return block.screenCoord.z >= Mathf.Max(tBlock.z, fBlock.z) && newPos.z <= Mathf.Min(tBlock.z, fBlock.z); }
            else { return block.screenCoord.z <= Mathf.Min(tBlock.z, fBlock.z) && newPos.z >= Mathf.Max(tBlock.z, fBlock.z); }
        }
        else if (offset == Vector2.right + Vector2.up) //one left top block
        {
            Vector3 lBlock = b.myBlock.GetQuad(QuadDir.LEFT).screenCoord;
            if (moveForward) { return block.screenCoord.z >= lBlock.z && newPos.z <= lBlock.z; }
            else { return block.screenCoord.z <= lBlock.z && newPos.z >= lBlock.z; }
        }
        else if (offset == Vector2.right + Vector2.down) //one left bottom block
        {
            Vector3 tBlock = b.myBlock.GetQuad(QuadDir.TOP).screenCoord;
            Vector3 lBlock = b.myBlock.GetQuad(QuadDir.LEFT).screenCoord;

            if (moveForward) { return block.screenCoord.z >= Mathf.Max(tBlock.z, lBlock.z) && newPos.z <= Mathf.Min(tBlock.z, lBlock.z); }
            else { return block.screenCoord.z <= Mathf.Min(tBlock.z, lBlock.z) && newPos.z >= Mathf.Max(tBlock.z, lBlock.z); }
        }
        else if (offset == Vector2.down * 2) //one bottom block
        {
            Vector3 tBlock = b.myBlock.GetQuad(QuadDir.TOP).screenCoord;

            if (moveForward) { return block.screenCoord.z >= tBlock.z && newPos.z <= tBlock.z; }
            else { return block.screenCoord.z <= tBlock.z && newPos.z >= tBlock.z; }
        }
        // Only the six offsets above are handled, so OffsetValidationDic keys must be among them.
        Debug.LogError("Wrong offset!");
        return false;
    }


    int GetPlayerMovingDirection(Vector3 offset)
    {
        float rightDot = Vector3.Dot(offset, Vector3.right);
        float forwardDot = Vector3.Dot(offset, Vector3.forward);
        float leftDot = Vector3.Dot(offset, Vector3.left);
        float backDot = Vector3.Dot(offset, Vector3.back);

        // Ties go to right or forward first. Example: offset (0.2, 0, -0.7) has its largest dot on
        // back and returns 1. A zero offset matches right and returns -1.
        float maxDot = Mathf.Max(new float[] { rightDot, forwardDot, leftDot, backDot });

        if (maxDot == rightDot || maxDot == forwardDot)
        {
            return -1;
        }
        else if (maxDot == leftDot || maxDot == backDot)
        {
            return 1;
        }
        else
        {
            Debug.LogError("ERROR: Player Moving Direction Wrong!");
            return 0;
        }
    }


    /// <summary>
    /// If a block is potentially a jumping block, which means it is not a neighbour of prev Block,
    /// the function will ensure if it is a jumping block, or the jumping stops earlier.
    /// </summary>
    /// <param name="potentialBlock"></param>
    /// <param name="prevBlock"></param>
    /// <param name="playerMovingDirection"></param>
    /// <param name="playerDepth"></param>
    /// <returns></returns>
    bool ValidateJumpingBlock(Projectable potentialBlock, Projectable prevBlock, int playerMovingDirection, float playerDepth)
    {
        // if blocks look like this, the ball will stop at prev block, but not touched the block on top of prev block
        //  | | | | | | |
        //P | | | | | O |     P: prevBlock; K: obstacle; O: topBlock; Q: another block;      
        //  |K| | | |Q| |     
        //M | | | | | | |     M: potentialBlock

        Vector2 potDicKey = new Vector2(potentialBlock.screenCoord.x, potentialBlock.screenCoord.y);
        Projectable topBlock;

        // A block on potBlock's top blocks player to jump; push player to prevBlock
        if ((topBlock = TryGetBlock(potDicKey + Vector2.up * 2)) != null)
        {
            // A closer block two rows above the landing block stops the jump.
            if (topBlock.screenCoord.z < potentialBlock.screenCoord.z)
            {
                return false;
            }
        }

        Projectable trap;
        bool validMove = true;
        // moving backwards: 
        //    there is an obstacle/block closer than prevBlock: stop
        //    there is an obstacle/block closer than potentialBlock: stop
        
        // either q or o
        if ((trap = TryGetBlock(potDicKey + new Vector2(-1, 3))) != null)
        {
            // A trap at (±1, +3) stops the move when it lies past the player's depth in the moving
            // direction and the landing block lies past the trap. Example: direction 1, player z
            // 2, trap z 4, landing z 6 gives 2 > 0 and 2 > 0, so the move is invalid.
            if ((trap.screenCoord.z - playerDepth) * playerMovingDirection > 0)
            {
                if ((potentialBlock.screenCoord.z - trap.screenCoord.z) * playerMovingDirection > 0)
                {
                    validMove = false;
                }
            }
            
        }
        
        // either q or o
        if ((trap = TryGetBlock(potDicKey + new Vector2(1, 3))) != null)
        {
            if ((trap.screenCoord.z - playerDepth) * playerMovingDirection > 0)
            {
                if ((potentialBlock.screenCoord.z - trap.screenCoord.z) * playerMovingDirection > 0)
                {
                    validMove = false;
                }
            }
        }

        return validMove;

    }
    

    // projectables
    public void AddProjToSet(Projectable proj)
    {
        // Added only to projSet; it takes part from the next preparation on.
        projSet.Add(proj);
    }

    public void RemoveProjFromSet(Projectable proj)
    {
        projSet.Remove(proj);
        // Removed from both sets, so a later merge of hiddenSet cannot bring it back.
        hiddenSet.Remove(proj);
    }

    public void SetNextProjFromCarry(Projectable carry)
    {
        // Only hidden projectables two rows below the carry are searched. A miss sets
        // nextPotentialBlock to null, while an empty hiddenSet leaves it unchanged.
        Vector2 nextScreenCoord = new Vector2(carry.screenCoord.x, carry.screenCoord.y - 2);

        if (hiddenSet.Count > 0)
            player.nextPotentialBlock = hiddenSet.FirstOrDefault(hidden => hidden.screenCoord.x == nextScreenCoord.x && hidden.screenCoord.y == nextScreenCoord.y)
                ?.myBlock;
    }


    public void ResetAllBlocks()
    {
        //Remove everything from visible and hidden sets.
        foreach (Projectable proj in projSet.Union(hiddenSet))
        {
            proj.ResetInvisible();
        }
    }
}
