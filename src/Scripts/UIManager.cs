/*
 * Persistent singleton for the HUD and pause menu. The first instance survives scene loads, and
 * later copies destroy themselves in Awake. Child canvases and widgets are found by name. Start
 * subscribes to the view and pause events, wires the pause button to LevelLoader.ToggleGamePause
 * and hooks scene loads, and OnDestroy undoes each of these. On every scene load the HUD is shown
 * only in play mode and bound to the current camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using OrthoIso;

public class UIManager : MonoBehaviour
{
    //Singleton
    private static UIManager instance;
    public static UIManager Instance
    {
        get
        {
            // Lazy lookup serves callers that ask before this object's Awake has run.
            if (instance == null) { instance = FindObjectOfType<UIManager>(); }
            return instance;
        }
    }

    //Components
    Text viewText;
    UIButton pauseBtn;
    GameObject inputPanel;
    Canvas hud, pauseMenu;

    private void Awake()
    {
        SetRefs();
        if (instance != null)
        {
            // DestroyImmediate removes the copy within the same frame, so its Start never runs and
            // it never subscribes.
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        // The object outlives scenes, which is why per-scene setup happens in OnSceneLoaded.
        DontDestroyOnLoad(gameObject);
    }

    void SetRefs()
    {
        if(hud == null) { hud = transform.Find("HUD").GetComponent<Canvas>(); }
        if(viewText==null) { viewText = hud.transform.Find("ViewText").GetComponent<Text>(); }
        if(inputPanel == null) { inputPanel = hud.transform.Find("InputPanel").gameObject; }
        if(pauseBtn == null) { pauseBtn = hud.transform.Find("PauseButton").GetComponent<UIButton>(); }
        if (pauseMenu == null) { pauseMenu = transform.Find("PauseMenu").GetComponent<Canvas>(); }
        inputPanel.SetActive(true);
    }



    void Start()
    {
        //add listeners
        Events.ViewTweeningEvent.AddListener(UpdateViewText);
        Events.PauseUIEvent.AddListener(ShowPauseMenu);
        if (pauseBtn) { pauseBtn.onClick.AddListener(LevelLoader.ToggleGamePause); }
        // sceneLoaded is a static event that is not tied to this object, so OnDestroy must
        // unsubscribe.
        SceneManager.sceneLoaded += OnSceneLoaded;

        // Needs CameraController.Instance to exist by the time Start runs.
        UpdateViewText(false);
        ShowPauseMenu(false);
    }

    private void OnDestroy()
    {
        Events.ViewTweeningEvent.RemoveListener(UpdateViewText);
        Events.PauseUIEvent.RemoveListener(ShowPauseMenu);
        if (pauseBtn) { pauseBtn.onClick.RemoveListener(LevelLoader.ToggleGamePause); }
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }


    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (Var.IsPlayMode)
        {
            hud.gameObject.SetActive(true);
            // The camera is fetched again on each load rather than cached.
            hud.worldCamera = CameraController.Instance.GetComponent<Camera>();
            UpdateViewText(false);
        }
        else
        {
            hud.gameObject.SetActive(false);
        }

    }

    void UpdateViewText(bool isViewChanging)
    {
        if (isViewChanging)
        {
            viewText.text = "Changing View...";
            return;
        }
        var curView = CameraController.Instance.currView;
        // Shows the enum name of the current view followed by " View".
        viewText.text = curView.ToString() + " View";
    }

    void ShowPauseMenu(bool isPause)
    {
        pauseMenu.gameObject.SetActive(isPause);
    }
}
