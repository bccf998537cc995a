/*
 * Shows one line of dialogue that fades in and out. Page events pass a key, which is looked up in
 * the "Dialogue" config. The config value is shown when it exists; otherwise the key itself is
 * shown as the text. Leaving the journal fades the text out. Listeners added in Start are removed
 * in OnDestroy.
 */
using DG.Tweening;
using OrthoIso;
using UnityEngine;
using UnityEngine.UI;


public class Dialogue : MonoBehaviour
{
    [HideInEditor]
    public Text text;

    public float fadeTime = 1f;

    private ConfigData config;


    void Awake()
    {
        SetRefs();
        // A zero-length fade makes the text start fully transparent.
        text.DOFade(0, 0);
    }

    void Start()
    {
        Events.ShowPageEvent.AddListener(SetDialogue);
        Events.InJournalEvent.AddListener(OnInJournal);
    }

    void OnDestroy()
    {
        Events.ShowPageEvent.RemoveListener(SetDialogue);
        Events.InJournalEvent.RemoveListener(OnInJournal);
    }

    void OnInJournal(bool inJournal)
    {
        if (!inJournal) { CloseDialogue(); }
    }

    private void SetRefs()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }

        if (config == null)
        {
            config = ConfigManager.GetConfigData("Dialogue");
        }
    }


    public void SetDialogue(string configKey)
    {
        var overrideText = config.Read<string>(configKey);
        // A missing or empty config entry falls back to displaying the key unchanged.
        if (string.IsNullOrEmpty(overrideText))
        {
            // config不存在，直接显示
            SetText(configKey);
            return;
        }

        SetText(overrideText);
    }

    private void SetText(string content)
    {
        if (!string.IsNullOrEmpty(content))
        {
            // Turns the two-character sequence backslash-n, as stored in the text, into real line
            // breaks.
            text.text = content.Replace("\\n", "\n");
            text.DOFade(1, fadeTime);
        }
        else
        {
            // Empty content leaves the old text in place and only fades it out.
            text.DOFade(0, fadeTime);
        }
    }

    public void CloseDialogue()
    {
        SetText(string.Empty);
    }
}
