/*
 * Plays the shared button sound by name each time OnButtonPressed is called.
 */
using UnityEngine;

public class ButtonClickSound : MonoBehaviour
{

    public static string buttonSoundName = "ButtonPress";

	public void OnButtonPressed ()
    {
        SoundManager.PlaySound(buttonSoundName);
    }
}
