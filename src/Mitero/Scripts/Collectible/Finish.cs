/*
 * Level exit. When an object with a PlayerController enters the trigger, it raises SEOnceEvent
 * with SoundType.Finish and starts the LevelLoader.LoadNextSceneAsync coroutine, unless its
 * Projectable is still locked by its appear effect.
 */
using OrthoIso;
using UnityEngine;

public class Finish : Collectible
{
    // singleton
    private static Finish instance;
    /// <summary>
    /// Falls back to a scene search until Awake assigns the instance.
    /// </summary>
    public static Finish Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Finish>();
            }
            return instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    // Logics
    void OnEnter()
    {
        Events.SEOnceEvent.Invoke(SoundType.Finish);
        StartCoroutine(LevelLoader.LoadNextSceneAsync());
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (myProj.isLockedByAppear) return;

        if (collider.gameObject.GetComponent<PlayerController>())
        {
            OnEnter();
        }
    }
}
