using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// An on/off switch whose knob slides between two positions. A press is only reported through
/// callback; the owner decides the new state and sets isOn.
/// </summary>
public class ToggleAnimator : MonoBehaviour
{
	public Button button;
	public RectTransform knob;
	public Vector2 onPosition;
	public Vector2 offPosition;
	public Image background;
	public Color onColor = Color.white;
	public Color offColor = Color.gray;
	public float switchTime = 0.2f;

	public ToggleCallback callback;

	protected bool _isOn;

	public bool isOn
	{
		get { return _isOn; }
		set
		{
			_isOn = value;
			knob.DOKill();
			knob.DOAnchorPos(_isOn ? onPosition : offPosition, switchTime);
			background.color = _isOn ? onColor : offColor;
		}
	}

	public bool isInteractible
	{
		get { return button.interactable; }
		set { button.interactable = value; }
	}

	public void OnButtonPressed()
	{
		if (isInteractible && callback != null)
		{
			callback(this);
		}
	}
}
