/*
 * Base class for the visual effects that Appear runs when an object shows or hides.
 */
using UnityEngine;

public abstract class AppearEffect : MonoBehaviour
{
    public abstract void ActivateEffect(System.Action onComplete);
    public abstract void DeactivateEffect(System.Action onComplete);
    public abstract void SetDisappear(bool isDisappear);

}
