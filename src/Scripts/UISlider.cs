/*
 * Binds a UI Slider to one stored volume setting, whose key is myType's name plus "Volume". The
 * config stores ten times the slider value, and each change is written back and announced through
 * VolumeChangeEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using OrthoIso;

public class UISlider : MonoBehaviour
{
    public Slider slider;
    public VolumeType myType;

    string volumeName;

    void Awake()
    {
        if(slider==null) { slider = GetComponent<Slider>(); }
        volumeName = myType.ToString() + "Volume";
    }

    void Start()
    {
        // A stored value of 5 gives a slider value of 0.5.
        slider.value = ConfigManager.AudioConfig.Read<float>(volumeName) / 10f;
        // The listener is added after the initial assignment, so loading the value does not write
        // it back.
        slider.onValueChanged.AddListener(SaveVolume);
    }

    private void OnDestroy()
    {
        slider.onValueChanged.RemoveListener(SaveVolume);
    }

    void SaveVolume(float val)
    {
        ConfigManager.AudioConfig.Write<float>(volumeName, val * 10);
        Events.VolumeChangeEvent.Invoke(myType);
    }

    public void TurnUp()
    {
        // One step changes the slider by 1, which is 10 stored units, clamped to the slider's
        // range.
        slider.value = Mathf.Min(slider.maxValue, slider.value + 1);
    }

    public void TurnDown()
    {
        slider.value = Mathf.Max(slider.minValue, slider.value - 1);
    }
}
