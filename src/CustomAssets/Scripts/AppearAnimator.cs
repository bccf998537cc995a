/*
 * Plays an appear or disappear animation by setting the Animator's "Direction" float, which plays
 * forward at 1 and in reverse at -1. Before each change of direction it restarts the "Open" state
 * at its current normalized time, clamped to 0–1. Completion callbacks are invoked straight away
 * rather than when the animation ends.
 */
using UnityEngine;

public class AppearAnimator : AppearEffect
{
    private Animator m_animator;

    // Range: [-1, 1], -1 = play reversely, 1 = play forward
    private int m_directionHash = -1;
    private int m_stateNameHash = -1;

    private void Awake()
    {
        m_animator = GetComponentInChildren<Animator>();
        m_directionHash = Animator.StringToHash("Direction");
        m_stateNameHash = Animator.StringToHash("Open");
        m_animator.SetFloat("Direction", 0);
    }

    void ClampAnimatorTime()
    {
        float time = m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        // normalizedTime can go past 1 after a clip finishes, so 1.7 clamps to 1 and reverse
        // playback starts from the end pose.
        m_animator.Play(m_stateNameHash, 0, Mathf.Clamp01(time));
    }

    public override void ActivateEffect(System.Action onComplete)
    {
        m_animator.SetFloat(m_directionHash, 1);
        ClampAnimatorTime();
        onComplete?.Invoke();
    }

    public override void DeactivateEffect(System.Action onComplete)
    {
        m_animator.SetFloat(m_directionHash, -1);
        ClampAnimatorTime();
        onComplete?.Invoke();
    }

    public override void SetDisappear(bool isDisappear)
    {
        m_animator.SetFloat("Direction", isDisappear ? -1 : 1);
    }
}
