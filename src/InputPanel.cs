/*
 * Links the on-screen jump and action buttons to InputManager's mobile input flags. Each button's
 * press state is copied into its flag. The action button is visible only while the player can
 * carry something or is in the journal. Each event updates its own flag, and visibility is then
 * recomputed from both flags, so either condition alone keeps the button shown.
 */
using UnityEngine;

public class InputPanel : MonoBehaviour
{
    public UIButton jumpButton;
    public UIButton actionButton;

    private bool canCarry;
    private bool canJournal;

    void Awake ()
    {
        SetRefs();
    }

    private void SetRefs()
    {
        if (jumpButton == null)
        {
            jumpButton = transform.Find("JumpButton").GetComponent<UIButton>();
        }
        if (actionButton == null)
        {
            actionButton = transform.Find("CarryButton").GetComponent<UIButton>();
        }
        // The action button starts hidden until a carry or journal event arrives.
        actionButton.gameObject.SetActive(false);
    }
	
	void Start ()
	{
	    jumpButton.onPress.AddListener (JumpHandler);
        actionButton.onPress.AddListener(ActionHandler);
	    // SetActionButton has two overloads; C# picks one from each event's parameter type.
	    Events.CarryChangeEvent.AddListener(SetActionButton);
	    Events.InJournalEvent.AddListener(SetActionButton);
    }

    void OnDestroy()
    {
        jumpButton.onPress.RemoveListener(JumpHandler);
        actionButton.onPress.RemoveListener(ActionHandler);
        Events.CarryChangeEvent.RemoveListener(SetActionButton);
        Events.InJournalEvent.RemoveListener(SetActionButton);
    }

    void SetActionButton(CarryState carryState)
    {
        // Any carry state other than None counts as being able to carry.
        canCarry = carryState != CarryState.None;
        actionButton.gameObject.SetActive(canCarry || canJournal);
    }

    void SetActionButton(bool inJournal)
    {
        canJournal = inJournal;
        actionButton.gameObject.SetActive(canJournal || canCarry);
    }

    void JumpHandler(bool isPressed)
    {
        // Copies the pressed state into the flag that InputManager reads.
        InputManager.Instance.mobileInputJump = isPressed;
    }

    void ActionHandler(bool isPressed)
    {
        InputManager.Instance.mobileInputAction = isPressed;
    }
}
