/*
 * Holds inspector references for the settings screen: on and off sprites for sound and vibration,
 * the two buttons, and a colour for the off state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{

    public Sprite VibrationOn;
    public Sprite VibrationOff;
    public Sprite SoundOn;
    public Sprite SoundOff;
    public Button SoundButton;
    public Button VibrationButton;
    public Color BtnOffColor;
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void ToggleSound()
    {

    }
    public void ToggleVibration()
    {

    }
    public void ShowSettings()
    {

    }
    public void HideSettings()
    {

    }
    public void RefreshSettings()
    {

    }
}
