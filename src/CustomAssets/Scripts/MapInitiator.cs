/*
 * On Awake, places the player and the finish, then sets the camera's starting view from this
 * level's fields. With debugBuild off, it also destroys the Reporter object and any objects named
 * "Map View Camera" or "DebugUI".
 */
using UnityEngine;
using OrthoIso;

public class MapInitiator : MonoBehaviour
{
    public bool debugBuild;

    public Vector3Int playerStartPos;
    public Vector3Int finishPos;

    public View initView = View.FRONT;

    private void Awake()
    {
        InitMap();
    }

    public void InitMap() {
        // simulation that the player spawn in the map
        PlayerController.Instance.transform.position = playerStartPos + Var.RespawnOffsetY * Vector3.up;
        Finish.Instance.transform.position = finishPos;

        InitRequiredObjects();

        InitUIRoot();

        InitStatusRecorder();

        CameraController.Instance.initView = initView;

        RemoveDebugUI();

        if (!debugBuild)
        {
            Reporter reporter = GameObject.FindObjectOfType<Reporter>();
            if (reporter != null)
            {
                // DestroyImmediate removes the object within this call instead of at the end of
                // the frame.
                GameObject.DestroyImmediate(reporter.gameObject);
            }

            GameObject mapViewCameraGO = GameObject.Find("Map View Camera");
            if (mapViewCameraGO != null)
            {
                GameObject.DestroyImmediate(mapViewCameraGO);
            }
        }
    }

    public void InitRequiredObjects() {
    }

    private void InitUIRoot()
    {
        GameObject.Find("UIRoot");
    }

    private void InitStatusRecorder()
    {
        
    }

    private void InitDebugUI()
    {
        if (!debugBuild)
        {
            return;
        }

        GameObject.Find("DebugUI");
    }

    private void RemoveDebugUI()
    {
        if (debugBuild) { return; }

        GameObject debugUIGO = GameObject.Find("DebugUI");

        if (debugUIGO != null)
        {
            Debug.Log("destroying debug ui");
            GameObject.DestroyImmediate(debugUIGO);
        }
    }

}
