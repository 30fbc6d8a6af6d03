using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A message box whose text is the localized string "popup_" + the message type in lower case,
/// e.g. "popup_morecoffee", with args formatted in. The decline button is shown only when there is
/// something to accept.
/// </summary>
public class PopupMessage : MonoBehaviour
{
	public Text message;
	public Button declineButton;
	public float showTime = 0.3f;

	protected DelayAction onAccept;
	protected DelayAction onDecline;
	protected DelayAction onClosed;
	protected Vector3 maxScale;

	void Awake()
	{
		// The scale set in the scene is the shown size; the popup waits at zero scale.
		maxScale = transform.localScale;
		transform.localScale = Vector3.zero;
	}

	public void Show(GoatMessageType type, DelayAction accept)
	{
		Show(type, accept, null, null, null);
	}

	/// <summary>
	/// closed runs after either button's own action.
	/// </summary>
	public void Show(GoatMessageType type, DelayAction accept, DelayAction decline, DelayAction closed, string[] args)
	{
		onAccept = accept;
		onDecline = decline;
		onClosed = closed;

		string text = LocalizationDatabase.GetLocalizedString("popup_" + type.ToString().ToLowerInvariant());
		message.text = args == null ? text : string.Format(text, (object[])args);
		declineButton.gameObject.SetActive(accept != null);

		transform.DOKill();
		transform.DOScale(maxScale, showTime).SetEase(Ease.OutBack);
	}

	public void OnAcceptPressed()
	{
		Close(onAccept);
	}

	public void OnDeclinePressed()
	{
		Close(onDecline);
	}

	protected void Close(DelayAction action)
	{
		// The actions are taken first, as one of them may show the next popup.
		DelayAction closed = onClosed;
		onAccept = onDecline = onClosed = null;

		transform.DOKill();
		transform.DOScale(Vector3.zero, showTime).SetEase(Ease.InBack);

		if (action != null)
		{
			action();
		}
		if (closed != null)
		{
			closed();
		}
	}
}
