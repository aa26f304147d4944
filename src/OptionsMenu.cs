/*
 * Settings popup built on MenuScreen. Each Open rewrites several labels with fixed Chinese
 * strings, hides the restore-purchases and remove-ads buttons, and sets the sound and vibration
 * toggles and the sensitivity slider from stored values. The toggle buttons flip the static Audio
 * and Vibration flags and save them through Prefs. Close saves Var data, and Back reopens the main
 * screen.
 */
using Rennotra;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MenuScreen
{
    public Button soundButton;
    public Button vibrationButton;
    public Animator soundToggleAnimator;
    public Animator vibrationToggleAnimator;
    public Button removeAdsButton;
    public GameObject removeAdsActive;
    public GameObject removeAdsInactive;
    public Slider sensitivitySlider;
    public Text sensitivityText;

    public override void Awake()
    {
        // Runs the base Start setup from Awake, then hides the vibration toggle on iPad.
        base.Start();

        if (Device.IsIpad())
        {
            vibrationButton.gameObject.SetActive(false);
        }
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        removeAdsButton.gameObject.SetActive(false);

        sensitivityText.text = "灵敏度";
        soundButton.transform.GetComponent<Text>().text = "音效";
        vibrationButton.transform.GetComponent<Text>().text = "振动";

        transform.Find("Popup/Contents/Header/Title").GetComponent<Text>().text = "设   置";
        transform.Find("Popup/Contents/ButtonGroup/Restore purchases").gameObject.SetActive(false);
        transform.Find("Popup/Contents/ButtonGroup/EULA/Text").GetComponent<Text>().text = "隐私政策";

        print("system.out OptionsMenu Open.................");

        base.Open(useAnimation, setPreviousMenu);

        removeAdsButton.interactable = Var.adsEnabled;
        // Passing false plays the state directly, so the toggles show their saved state as the
        // popup opens instead of animating to it.
        ToggleAnimator(vibrationToggleAnimator, Vibration.isEnabled, false);
        ToggleAnimator(soundToggleAnimator, Audio.enabled, false);

        removeAdsInactive.SetActive(!Var.adsEnabled);

        The.guiControl.HideProgressBar();
        // A stored sensitivity of zero is treated as unset, and the slider shows 3300 instead.
        if (Var.controlSensitivity == 0)
        {
            sensitivitySlider.value = 3300;
            return;
        }
        sensitivitySlider.value = Var.controlSensitivity;
    }

    public override void Close(bool useAnimation = true)
    {
        base.Close(useAnimation);
        Var.SaveData();
    }

    public void SetSensitivity(float sensitivity)
    {
        Var.controlSensitivity = sensitivity;
      
    }

    public void VibrateButton()
    {
        Vibration.isEnabled = !Vibration.isEnabled;
        Prefs.SaveGameSettings();
        The.guiControl.ClickFeedback();

        ToggleAnimator(vibrationToggleAnimator, Vibration.isEnabled, true);
    }

    public void SoundButton()
    {
        Audio.enabled = !Audio.enabled;
        Prefs.SaveGameSettings();
        The.guiControl.ClickFeedback();

        ToggleAnimator(soundToggleAnimator, Audio.enabled, true);
    }

    public override void Back()
    {
        base.Back();
        The.guiControl.mainScreen.Open();
    }

    private void ToggleAnimator(Animator anim, bool t, bool trigger)
    {
        // Button presses fire the On or Off trigger so the animator transitions; otherwise the
        // named state is played at once.
        if (trigger)
        {
            if (t)
            {
                anim.SetTrigger("On");
            }
            else
            {
                anim.SetTrigger("Off");
            }
        }
        else
        {
            if (t)
            {
                anim.Play("On");
            }
            else
            {
                anim.Play("Off");
            }
        }
    }
}
