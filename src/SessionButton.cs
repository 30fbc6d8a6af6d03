/*
 * Holds a button and its caption label for other code to set up; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SessionButton : MonoBehaviour
{
	public Button button;
	public Text caption;
}
