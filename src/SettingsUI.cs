/*
 * Shows sound, notification and Facebook toggles backed by PlayerPrefs. The values are reloaded on
 * Start, Init and OnSideLoaded, and all three are written back after any change. Sound applies
 * locally at once. The notification change is sent to the server and the toggle flips only on its
 * reply. Facebook login is polled by a coroutine until it succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class SettingsUI : BoxUI
{
    public ToggleAnimator soundsToggle;
    public ToggleAnimator notificationsToggle;
    public ToggleAnimator facebookToggle;
    public GameController gameController;
    public RectTransform restoreBlock;

    private void Start()
    {
        LoadSettings();
    }

    public override void Init(LobbyUI box)
    {
        base.Init(box);
        LoadSettings();
        soundsToggle.callback = OnTogglePressed;
        notificationsToggle.callback = OnTogglePressed;
        facebookToggle.callback = OnTogglePressed;
    }

    public override void OnSideLoaded()
    {
        base.OnSideLoaded();
        LoadSettings();
    }

    /// <summary>
    /// Missing keys turn sound and notifications on. Facebook falls back to the fb_authorized flag,
    /// which PlayerPrefs.GetInt reads as 0 when absent. The restore block is shown only on iPhone.
    /// </summary>
    protected void LoadSettings()
    {
        //SETTING SOUNDS
        if (PlayerPrefs.HasKey("settings_sound"))
        {
            soundsToggle.isOn = PlayerPrefs.GetInt("settings_sound") == 1;
        }
        else
        {
            soundsToggle.isOn = true;
        }
        // Loading alone is enough to apply the stored sound setting to SoundManager.
        SoundManager.playEffects = soundsToggle.isOn;

        //SETTING NOTIFICATION
        if (PlayerPrefs.HasKey("settings_notifications"))
        {

            notificationsToggle.isOn = PlayerPrefs.GetInt("settings_notifications") == 1;
        }
        else
        {
            notificationsToggle.isOn = true;
        }

        //SETTING FACEBOOK
        if (PlayerPrefs.HasKey("settings_facebook"))
        {
            facebookToggle.isOn = PlayerPrefs.GetInt("settings_facebook") == 1;
        }
        else
        {
            facebookToggle.isOn = PlayerPrefs.GetInt("fb_authorized") == 1;
        }

        restoreBlock.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
    }

    protected void SaveSettings()
    {
        PlayerPrefs.SetInt("settings_sound", soundsToggle.isOn ? 1 : 0);
        PlayerPrefs.SetInt("settings_notifications", notificationsToggle.isOn ? 1 : 0);
        PlayerPrefs.SetInt("settings_facebook", facebookToggle.isOn ? 1 : 0);
    }

    public void OnTogglePressed(ToggleAnimator toggle)
    {
        if (toggle == soundsToggle)
        {
            toggle.isOn = !toggle.isOn;
            SoundManager.playEffects = toggle.isOn;
        }

        if (toggle == notificationsToggle)
        {
            // The toggle is disabled until the server replies. The server is asked for the
            // opposite of the current state, and the toggle flips only when the reply value is 1.
            // Saving is repeated inside the callback because the SaveSettings call at the end of
            // this method runs before the reply arrives.
            toggle.isInteractible = false;
            Server.instance.SetNotificationsEnabled(ProfileDatabase.GetProfileId(), !toggle.isOn, delegate(NetworkEventArgs changedValue)
            {
                if ((changedValue as LongValueArgs).val == 1)
                {
                    toggle.isOn = !toggle.isOn;
                }
                toggle.isInteractible = true;


                SaveSettings();

            });

        }

        if (toggle == facebookToggle)
        {
            // Logging out turns the toggle off at once and stops any pending wait. Logging in
            // leaves the toggle off until the coroutine sees FB.IsLoggedIn. Starting the coroutine
            // by name lets StopCoroutine stop it by name.
            if (toggle.isOn)
            {
                gameController.LogOutFromFacebook();
                toggle.isOn = false;
                StopCoroutine("WaitForFacebookLogin");
            }
            else
            {
                gameController.LogInToFacebook();
                StartCoroutine("WaitForFacebookLogin");
            }

        }
        SaveSettings();
    }

    protected IEnumerator WaitForFacebookLogin()
    {
        // Checks once per frame and ends only when logged in or when stopped by name.
        while (!FB.IsLoggedIn)
        {
            yield return new WaitForEndOfFrame();
        }
        facebookToggle.isOn = true;
        SaveSettings();
    }




    public void OnPhotoPressed()
    {
        box.ShowPhoto();
    }

    public void OnRestorePressed()
    {
        Logger.Log("Restore purchases");
        ShopController.RestorePurchases();
    }

    public void OnPolicyPressed()
    {
        Application.OpenURL("https://forms.example/privacy-policy");
    }
}
