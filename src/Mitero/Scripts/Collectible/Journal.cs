/*
 * Trigger zone whose CollectType decides what happens as the player walks in and out. ShowHint
 * registers itself on the PlayerController and raises InJournalEvent, and the Hint types raise
 * SwipeHintEvent for one view. The Unlock types lock views on Start and unlock one view on entry.
 * Leaving clears the player's journal, raises InJournalEvent false and hides any swipe hint.
 */
using UnityEngine;
using OrthoIso;

public class Journal : Collectible
{
    // config: collectible type
    public CollectType type;
    private bool needToShow = true;

    // components
    public Transform myHint;

    // access json jurnal table
    [SerializeField]
    public string dialogueKey;   /// <summary>dialogue json文件中对应的字段key</summary>

    // Interfaces
    protected override void Awake()
    {
        base.Awake();
        if(myHint == null)
        {
            myHint = transform.Find("Hint");
        }
    }

    private void Start()
    {
        // ShowHint: show hint at the awake
        if (myHint != null)
        {
            // The Hint child stays visible only for ShowHint journals; every other type hides it.
            myHint.gameObject.SetActive(type == CollectType.ShowHint);
        }

        SetLockStatus();
    }

    // Helpers
    private void SetLockStatus()
    {
        // This runs at Start, so the matching view is locked before the player can reach the
        // trigger. UnlockLeft locks both the left and isometric views, while its trigger later
        // frees only the left one.
        switch (type)
        {
            case CollectType.UnlockLeft:
                InputManager.leftViewLocked = true;
                InputManager.isoViewLocked = true;
                break;
            case CollectType.UnlockIso:
                InputManager.isoViewLocked = true;
                break;
            default:
                break;
        }
    }

    //相当于触发简朴对话
    public void ShowPage()
    {
        // A null or empty key raises nothing, so a journal without dialogue shows no page.
        if(!string.IsNullOrEmpty(dialogueKey))
            Events.ShowPageEvent.Invoke(dialogueKey);
    }

    private void OnExit()
    {
    }

    public void OnTriggerEnter(Collider collider)
    {
        var controller = collider.gameObject.GetComponent<PlayerController>();
        if (controller)
        {
            switch(type)
            {
                case CollectType.ShowHint:
                    controller.journal = this;
                    Events.InJournalEvent.Invoke(true);
                    break;
                case CollectType.HintFront:
                    Events.SwipeHintEvent.Invoke(View.FRONT);
                    break;
                case CollectType.HintLeft:
                    Events.SwipeHintEvent.Invoke(View.LEFT);
                    break;
                case CollectType.HintIso:
                    Events.SwipeHintEvent.Invoke(View.ISO);
                    break;
                case CollectType.UnlockLeft:
                    InputManager.leftViewLocked = false;
                    break;
                case CollectType.UnlockIso:
                    InputManager.isoViewLocked = false;
                    break;
                default:
                    break;
            }
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        PlayerController controller = collider.gameObject.GetComponent<PlayerController>();
        if (controller)
        {
            // This clears the journal and raises InJournalEvent false for every type, not only
            // ShowHint, so any exit resets what a ShowHint entry set.
            controller.journal = null;
            Events.InJournalEvent.Invoke(false);
            switch (type)
            {
                case CollectType.HintFront:
                case CollectType.HintLeft:
                case CollectType.HintIso:
                    Events.SwipeHintEvent.Invoke(View.NONE);
                    break;
                default:
                    break;
            }
        }
    }
}
