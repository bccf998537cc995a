/*
 * Runs a vertical menu. At Awake, every child except "Selector" becomes an entry, in sibling
 * order. Move input from the shared event is stored and applied in the next Update: up and down
 * change the index with wraparound and move the selector to that entry's height, while left and
 * right step a UISlider on the current entry. Listeners exist only while the object is enabled,
 * and disabling it also resets the selection to the first entry.
 */
using OrthoIso;
using System.Collections.Generic;
using UnityEngine;

public class UIList : MonoBehaviour
{
    //components
    Transform selector;
    List<Transform> selectList = new List<Transform>();
    Vector2 selectorPos;

    //state
    int selectIdx = 0;
    /// <summary>
    /// Only the most recent move input per frame is kept, and zero means nothing is pending.
    /// </summary>
    Vector2 savedInput;

    private void Awake()
    {
        SetRefs();
    }

    void SetRefs()
    {
        if(selector == null) { selector = transform.Find("Selector"); }
        // Keeps the selector's x and z, and only y is overwritten per selection.
        selectorPos = selector.localPosition;
        foreach(Transform tr in transform)
        {
            if(tr != selector) { selectList.Add(tr); }
        }
    }

    void OnEnable()
    {
        UpdateSelector();
        Events.UIMoveInputEvent.AddListener(OnMove);
        Events.UIConfirmEvent.AddListener(OnConfirm);
        Events.UICancelEvent.AddListener(OnCancel);
    }

    void OnDisable()
    {
        selectIdx = 0;
        Events.UIMoveInputEvent.RemoveListener(OnMove);
        Events.UIConfirmEvent.RemoveListener(OnConfirm);
        Events.UICancelEvent.RemoveListener(OnCancel);
    }

    void Update()
    {
        if(savedInput != Vector2.zero)
        {
            HandleInput(savedInput);
            savedInput = Vector2.zero;
        }
    }

    void OnMove(Vector2 input)
    {
        savedInput = input;
    }

    void HandleInput(Vector2 input, int skipped = 0)
    {
        int len = selectList.Count;

        if (input.y > Var.UIJoystickDead)
        {
            // Up wraps to the bottom: with 3 entries and index 0, the index becomes 3 and then 2.
            if(selectIdx == 0) { selectIdx = len; }
            selectIdx--;
            UpdateSelector();
        }
        else if (input.y < -Var.UIJoystickDead)
        {
            // Down wraps to the top: with 3 entries and index 2, (2+1)%3 gives 0.
            selectIdx = (selectIdx + 1) % len;            
            UpdateSelector();
        }
        else if(selectIdx >= 0 && selectIdx < selectList.Count)
        {
            var slider = selectList[selectIdx].GetComponent<UISlider>();
            if(slider != null)
            {
                if(input.x < -Var.UIJoystickDead) { slider.TurnDown(); }

                else if(input.x > Var.UIJoystickDead) { slider.TurnUp(); }
            }
        }

        if (selectIdx < 0 || selectIdx >= selectList.Count) { return; }
        var cbutton = selectList[selectIdx].GetComponent<UIButton>();
        // skips a button that can't be pressed, and stops once every entry was passed
        if(cbutton && !cbutton.interactable && Mathf.Abs(input.y) > Var.UIJoystickDead && skipped + 1 < len)
        {
            // Passes savedInput because Update clears it only after this call returns. Example
            // with entries A, disabled B and C, on A pressing down: the index moves to B, B is
            // skipped with skipped=1, and the index lands on C.
            HandleInput(savedInput, skipped + 1);
        }
    }

    void UpdateSelector()
    {
        // An index outside the list, such as one given to SetSelection, hides the selector instead
        // of placing it.
        if(selectIdx < 0 || selectIdx >= selectList.Count)
        {
            selector.gameObject.SetActive(false);
            return;
        }
        selector.gameObject.SetActive(true);
        selectorPos.y = selectList[selectIdx].localPosition.y;
        selector.localPosition = selectorPos;
    }

    void OnConfirm()
    {
        if (selectIdx < 0 || selectIdx >= selectList.Count) { return; }
        var cbutton = selectList[selectIdx].GetComponent<UIButton>();
        if (cbutton!=null)
        {
            cbutton.onClick.Invoke();
            Events.SEOnceEvent.Invoke(SoundType.UIButtonPress);
        }
    }

    void OnCancel()
    {
    }

    //public functions
    public void SetSelection(int index)
    {
        selectIdx = index;
        // While inactive, the selector is placed by OnEnable instead.
        if (gameObject.activeInHierarchy) { UpdateSelector(); }
    }
}
