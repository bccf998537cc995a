using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace OrthoIso
{
    /// <summary>
    /// Drives the level select menu. focusIdx is a 1-based level number, or -1 when the return
    /// button has focus. Entry i of buttonList belongs to level i+1.
    /// </summary>
    public class LevelSelectionManager : MonoBehaviour
    {
        public RectTransform menu;

        public UIButton prevArrow;
        public UIButton nextArrow;
        public UIButton returnButton;

        public float menuGapX = 5000f;

        //current chapter number
        public int chpIdx = 1;
        //max chapter level
        public int progress = 1;

        //menu move time
        public float menuMoveTime = 0.5f;

        //-1 for none, chp level number otherwise
        public int focusIdx = -1;
        public int focusBeforeReturn = 1;

        public List<SelectLevelButton> buttonList = new List<SelectLevelButton>();
        public SelectLevelButton currFocus = null;

        //get refs
        void Awake()
        {
            SetRefs();
        }

        private void SetRefs()
        {
            if(menu == null)
            {
                menu = transform.Find("Menu").GetComponent<RectTransform>();
            }

            if(prevArrow == null)
            {
                prevArrow = transform.Find("Prev").GetComponent<UIButton>();
            }

            if (nextArrow == null)
            {
                nextArrow = transform.Find("Next").GetComponent<UIButton>();
            }

            if (returnButton == null)
            {
                returnButton = transform.Find("Return").GetComponent<UIButton>();
            }

            //put all button parent gameobjects into the button array
            //each chp is from top to bottom and then left to right.
            //put all buttons in 1 array!
            for (int i = 1; i <= 4; i++)
            {
                // Expects children "Ch1" to "Ch4" under menu. Chapters are appended in order, so
                // buttonList order must match level numbering, because UpdateFocus picks button
                // focusIdx-1.
                List<SelectLevelButton> childButtons = new List<SelectLevelButton>(menu.Find("Ch" + i.ToString()).GetComponentsInChildren<SelectLevelButton>());

                childButtons.Sort(delegate(SelectLevelButton a, SelectLevelButton b)
                {
                    Vector2 aTrans = (a.transform as RectTransform).anchoredPosition;
                    Vector2 bTrans = (b.transform as RectTransform).anchoredPosition;
                    
                    // Buttons whose y differs by 10 units or less count as one row and are ordered
                    // left to right. Rows further apart go top to bottom, so each chapter reads
                    // row by row.
                    if(Mathf.Abs(aTrans.y - bTrans.y) > 10)
                    {
                        //desc
                        return -aTrans.y.CompareTo(bTrans.y);
                    }
                    else
                    {
                        return aTrans.x.CompareTo(bTrans.x);
                    }

                });

                buttonList.AddRange(childButtons);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            //attach input
            Events.UIMoveInputEvent.AddListener(OnMove);
            Events.UIConfirmEvent.AddListener(OnConfirm);
            Events.UICancelEvent.AddListener(OnCancel);
            Events.UILevelSelectFocusEvent.AddListener(OnFocusInfo);

            Events.UIRightEvent.AddListener(OnNext);
            Events.UILeftEvent.AddListener(OnPrev);

            prevArrow.onClick.AddListener(OnPrev);
            nextArrow.onClick.AddListener(OnNext);

            returnButton.onClick.AddListener(OnReturn);

            // progress is the highest level reachable by focus; right and down moves are clamped
            // to it.
            progress = LevelLoader.GetCurrLevelIdx();

            // When coming back from a level in range, focus lands on that level; otherwise on
            // progress.
            if(Var.prevLevelIdx > 0 && Var.prevLevelIdx <= Var.lastExtraLevelIdx) 
            {
                focusIdx = Var.prevLevelIdx;
            } 
            else
            {
                focusIdx = progress;
            }
            // The chapter follows from the focused level, so the menu opens on the page holding
            // it.
            chpIdx = LevelLoader.GetChpOfLvl(focusIdx);
            UpdateAllUI();
        }

        private void OnDestroy()
        {
            Events.UIMoveInputEvent.RemoveListener(OnMove);
            Events.UIConfirmEvent.RemoveListener(OnConfirm);
            Events.UICancelEvent.RemoveListener(OnCancel);
            Events.UILevelSelectFocusEvent.RemoveListener(OnFocusInfo);


            Events.UIRightEvent.RemoveListener(OnNext);
            Events.UILeftEvent.RemoveListener(OnPrev);

            prevArrow.onClick.RemoveListener(OnPrev);
            nextArrow.onClick.RemoveListener(OnNext);

            returnButton.onClick.RemoveListener(OnReturn);
        }

        /// <summary>
        /// Holds the last move since the previous frame; several moves in one frame collapse into
        /// the last one.
        /// </summary>
        Vector2 savedInput = Vector2.zero;
        // Update is called once per frame
        void Update()
        {
            //ridjid intervals for input??
            if (savedInput != Vector2.zero)
            {
                HandleInput(savedInput);
                savedInput = Vector2.zero;
            }
        }

        //////////////////////////////////////////////
        ///input
        //////////////////////////////////////////////

        //when button moves, determine direciton
        private void OnMove(Vector2 input)
        {
            savedInput = input;
        }

        //does the focus AND the menu trasform effect
        private void HandleInput(Vector2 input)
        {
            //i needed a lot of testing for this LOL
            if (input.y > Var.UIJoystickDead)
            {
                //moving up
                if(focusIdx <= 0)
                {
                    //now it's back to levels and not restart
                    focusIdx = focusBeforeReturn;
                }
                else if(((focusIdx - 1) % 10) >= 5)
                {
                    //if also the second row - move up to the first row
                    focusIdx -= 5;
                }
            }
            else if (input.y < -Var.UIJoystickDead)
            {
                //moving down
                if(focusIdx > 0) //not on restart
                {
                    // Each chapter is laid out as two rows of 5 within a block of 10.
                    // (focusIdx-1)%10 below 5 is the top row, e.g. level 13 gives 2, so down aims
                    // for 18.
                    if(((focusIdx - 1) % 10) < 5)
                    {
                        //move down to the second row

                        //want to go DOWN 5 - go down less if level doesn't exist
                        //such as on the 4th chp
                        int backStep = 5;
                        // Shortens the step while the target level would belong to a later
                        // chapter, so down stays on this page.
                        while (backStep > 0 && LevelLoader.GetChpOfLvl(focusIdx + backStep) > chpIdx)
                        {
                            backStep--;
                        }
                        // Clamped to progress, so the result can still be on the top row; that
                        // case is sent to the return button below.
                        focusIdx = Mathf.Min(progress, focusIdx + backStep);

                        //if still on the first row - move down to 'restart'
                        if(((focusIdx - 1) % 10) < 5)
                        {
                            // Saved so that moving up from the return button comes back to this
                            // level.
                            focusBeforeReturn = focusIdx;
                            focusIdx = -1;
                        }
                    }
                    else
                    {
                        //move down to 'restart'
                        focusBeforeReturn = focusIdx;
                        focusIdx = -1;
                    }
                }
            }
            else if (input.x > Var.UIJoystickDead)
            {
                //moving right
                if(focusIdx > 0) //not on restart
                {
                    // Going right from the last level of a chapter moves into the next one; chpIdx
                    // is recomputed below.
                    focusIdx = Mathf.Min(progress, focusIdx + 1);
                }
            }
            else if (input.x < -Var.UIJoystickDead)
            {
                //moving left
                if (focusIdx > 1) //not on restart nor level 1
                {
                    focusIdx -= 1;
                }
            }

            //careful, do it after confirmation 
            //so only works when focusIdx is determined
            if (focusIdx > 0)
            {
                // Only done for a real level. On the return button (-1) the chapter, and so the
                // visible page, stays put.
                chpIdx = LevelLoader.GetChpOfLvl(focusIdx);
            }

            // This snaps the menu to the chapter with no tween, unlike OnPrev and OnNext.
            UpdateAllUI();
        }

        //when a button is confirmed, invoke a button click
        private void OnConfirm()
        {
            // currFocus is null when focusIdx is -1 or has no matching button.
            if(currFocus)
            {
                currFocus.button.onClick.Invoke();
            }
            else if(focusIdx <= 0)
            {
                //always invoke OnClick instead of OnPointerClick
                OnReturn();
            }
        }

        private void OnCancel()
        {

        }

        //////////////////////////////////////////////
        ///UI
        //////////////////////////////////////////////
        private void UpdateAllUI()
        {
            UpdateMenuPos();
            UpdateArrows();
            UpdateFocus();
        }

        //snaps the menu to the current chapter
        private void UpdateMenuPos()
        {
            Vector2 anP = menu.anchoredPosition;
            anP.x = GetXByChp();

            menu.anchoredPosition = anP;
        }

        /// <summary>
        /// Example: menuGapX 5000 and chapter 3 gives x = -10000; chapter 1 is always at 0.
        /// </summary>
        private float GetXByChp() => (menuGapX) * -(chpIdx - 1);

        //disable button and activate the next disable thing
        private void UpdateArrows()
        {
            prevArrow.gameObject.SetActive(CanPrev());
            nextArrow.gameObject.SetActive(CanNext());
        }

        //update focus the actual level button
        private void UpdateFocus()
        {
            //int to compare
            int indexToFocus = focusIdx - 1;

            //reset currFocus whenever
            currFocus = null;

            for (int i = 0; i < buttonList.Count; ++i)
            {
                SelectLevelButton currButton = buttonList[i];
                if (i != indexToFocus)
                {
                    if(currButton.isFocused)
                    {
                        currButton.UnFocus();
                    }
                }
                else
                {
                    currButton.Focus();
                    currFocus = currButton;
                }
            }

            // The return button is focused exactly when no level button is, which covers focusIdx
            // -1.
            if(currFocus)
            {
                returnButton.UnFocus();
            }
            else
            {
                returnButton.Focus();
            }
        }




        //level select ui button focus
        void OnFocusInfo(UIButtonInfo info)
        {

            UIButton refButton = info.button;
            bool isHover = info.isHover;
            for (int i = 0; i < buttonList.Count; ++i)
            {
                SelectLevelButton currButton = buttonList[i];
                if (currButton.button == refButton)
                {

                    if (isHover)
                    {
                        // List index i is level i+1. chpIdx is not changed here, so hover moves
                        // focus but not the page.
                        focusIdx = i + 1;
                        UpdateFocus();
                    }
                    else
                    {
                        // Leaving a button only unfocuses it; focusIdx keeps pointing at that
                        // level.
                        currButton.UnFocus();
                    }
                }
            }
        }

        //////////////////////////////////////////////
        ///Events
        //////////////////////////////////////////////
        //determine if there is a prve level, view exists and level exists
        private bool CanPrev() => (chpIdx > 1);

        //determine if there is a next level, view exists and level exists
        //					  chp ok::					 level ok::
        private bool CanNext() => ( (chpIdx < 4) && !(chpIdx == LevelLoader.GetChpOfLvl(progress)) );


        public void OnPrev()
        {
            if (!CanPrev())
                return;

            chpIdx--;

            // Lowers focus until it lies in the new chapter, leaving it on that chapter's highest
            // level below the old focus.
            while (LevelLoader.GetChpOfLvl(focusIdx) > chpIdx)
            {
                focusIdx--;
            }

            //animate it
            menu.DOLocalMoveX(GetXByChp(), menuMoveTime);

            // UpdateMenuPos is skipped here because the tween above moves the menu.
            UpdateArrows();
            UpdateFocus();
        }

        public void OnNext()
        {
            if (!CanNext())
                return;

            chpIdx++;

            // Raises focus to the first level that falls in the new chapter.
            while (LevelLoader.GetChpOfLvl(focusIdx) < chpIdx)
            {
                focusIdx++;
            }

            //animate it
            menu.DOLocalMoveX(GetXByChp(), menuMoveTime);

            UpdateArrows();
            UpdateFocus();
        }

        public void OnReturn()
        {
            LevelLoader.LoadTitleScene();
        }

    }
}
