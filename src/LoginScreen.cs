using UnityEngine;
using DG.Tweening;

/// <summary>
/// The first screen of a player with no profile. Its buttons call GameController's
/// OnLoginScreenSkipPressed and OnLoginScreenLogInPressed.
/// </summary>
public class LoginScreen : MonoBehaviour
{
	public Transform[] objects;
	public float showTime = 0.35f;
	public float showInterval = 0.1f;

	/// <summary>
	/// Pops the objects in one after another.
	/// </summary>
	public void ShowObjects()
	{
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].DOKill();
			objects[i].localScale = Vector3.zero;
			objects[i].DOScale(Vector3.one, showTime).SetDelay(i * showInterval).SetEase(Ease.OutBack);
		}
	}

	public void Hide()
	{
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].DOKill();
			objects[i].DOScale(Vector3.zero, showTime).SetEase(Ease.InBack);
		}
		DelayManager.RunActionWithDelay(() => { gameObject.SetActive(false); }, showTime);
	}
}
