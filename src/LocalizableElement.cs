/*
 * A base component that carries a localization id. UpdateText is an empty virtual hook that
 * subclasses fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizableElement : MonoBehaviour
{
	public string id;

	public virtual void UpdateText()
	{

	}
}
