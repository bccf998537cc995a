/*
 * Runs the credits screen until the player presses a key. Awake looks up a "Thanks/Name" child
 * under the credits transform when no object was assigned. Start hides that object while the
 * current level index is at or below the last main level index, and it fills the prompt text.
 * Update then watches for a key press and loads the title scene.
 */
using OrthoIso;
using UnityEngine;
using UnityEngine.UI;

public class CreditController : MonoBehaviour
{
    public Transform credits;
    public float scrollSpeed = 1f;

    private static readonly string[][] creditList =
    {
        new[]{"Team Lead, Producer, Engineer","Avery Stone"},
        new[]{"Lead Engineer, Tool Engineer","Riley Marsh"},
        new[]{"Lead Designer, Gameplay Engineer","Quinn Harper"},
        new[]{"Art Director","Morgan Blake"},
        new[]{"Engineer","Casey Lund"},
        new[]{"Engineer","Drew Palmer"},
        new[]{"Level Designer","Jamie Frost"},
        new[]{"Level Designer","Robin Vance"},
        new[]{"3D Character Modeler","Taylor Brook"},
        new[]{"Rigger, Animator","Sam Corwin"},
        new[]{"Concept Artist","Jordan Ellis"},
        new[]{"Illustration & UI Artist","Parker Lane"},
        new[]{"VFX Artist, 3D Modeler","Rowan Hale"},
        new[]{"Art Generalist","Emery Shaw"},
        new[]{"Writer","Sage Turner"},
        new[]{"Music Composer","Reese Moran"},
        new[]{"Sound Designer","Blair Dunn"},
        new[]{"Sound Designer","Kendall Price"},
    };

    public Transform allLevel;
    public UnityEngine.UI.Text anykey;

    private void Awake()
    {
        // Awake runs before Start, so this lookup is done before Start reads allLevel. Find
        // returns null for a missing path, and Start skips the null case.
        if (allLevel == null)
        {
            allLevel = credits.Find("Thanks/Name");
        }
    }

    private void Start()
    {
        if (allLevel != null)
        {
            // For example, with lastMainLevelIdx 10, level index 10 hides the entry and level
            // index 11 leaves it shown.
            if (LevelLoader.GetCurrLevelIdx() <= Var.lastMainLevelIdx)
            {
                allLevel.gameObject.SetActive(false);
            }
        }

        anykey.text = Utility.GetAnyKeyStr(Var.ToContinueText);
    }

    void Update()
    {
        // anyKeyDown is true only in the frame a key or mouse button goes down, so holding a key
        // does not trigger it again.
        if(Input.anyKeyDown)
        {
            LevelLoader.LoadTitleScene();
        }
    }
}
