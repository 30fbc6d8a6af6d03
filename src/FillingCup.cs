/*
 * Animates a cup that slides in from the left while a coffee stream pours down into it. The coffee
 * level rises with a wobble, then the stream narrows, shrinks and fades, and the cup slides out to
 * the right. ShowCup resets state and schedules StartStream with Invoke. StartStream's downward
 * move calls FillCup when it completes. The stream's fade calls HideCup, which runs the stored
 * callback. ResetCup works out the stream speed and start height from pourTime and fillTime, and
 * StartStream relies on them, so the reset must come first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FillingCup : MonoBehaviour 
{
	public RectTransform cupImage;
	public Image cupFront;
	public Image cupBack;
	public Image coffee;
	public Image stream;
	public RectTransform dropsRoot;
	
	public float coffeeBottom = -110f;
	public float coffeeTop;
	
	public float shakeAngle = 2f;
	public float shakeMagnitude = 4f;
	
	public float streamBottom = 64f;
	public float streamMiddle = 90f;
	public float streamTop = 580f;
	
	/// <summary>
	/// Has no default here. ResetCup divides by it, so it must be set above zero in the inspector.
	/// </summary>
	public float pourTime;
	public float fillTime = 1f;
	
	public float streamStartHeight = 100f;
	public float streamEndHeight = 600f;
	private float streamSpeed;
	
	public Vector3[] dropLocalPositions;

	public TweenCallback callback;
	
	public void ResetCup()
	{
		// The coffee level is driven along local x, matching FillCup's move to coffeeTop.
		coffee.rectTransform.localPosition = new Vector3(coffeeBottom, 0f, 0f);
		coffee.rectTransform.localEulerAngles = Vector3.zero;
		
		// Example: with streamBottom 64, streamTop 580, pourTime 1 and fillTime 1, speed = 516 / 1
		// * 0.5 = 258 and start height = 258 * 2 * 1 + 258 * 1 = 774. This overwrites any
		// inspector value of streamStartHeight.
		streamSpeed = Mathf.Abs(streamBottom - streamTop) / pourTime * 0.5f;
		streamStartHeight = streamSpeed * 2f * pourTime + streamSpeed * fillTime;
		
		stream.rectTransform.localPosition = new Vector3(stream.rectTransform.localPosition.x, streamTop, stream.rectTransform.localPosition.z);
		stream.transform.localScale = Vector3.one;
		stream.color = Color.white;
		stream.rectTransform.sizeDelta = new Vector2(stream.rectTransform.sizeDelta.x, streamStartHeight);
		
		dropsRoot.localScale = Vector3.one;

		cupImage.transform.localPosition = new Vector3(
			-(transform as RectTransform).rect.width / 2f - cupImage.sizeDelta.x, 
			0f, 0f
		);
	}
	
	public void ShowCup(TweenCallback callback, float delay = 0f)
	{
		// A pour still running is stopped first, so its stream and callback don't run twice.
		CancelInvoke("StartStream");
		cupImage.DOKill();
		stream.DOKill();
		stream.rectTransform.DOKill();
		ResetCup();
		this.callback = callback;

		cupImage.transform.DOLocalMoveX(0f, fillTime).SetEase(Ease.OutBack).SetDelay(delay);
		// The stream starts at 70% of the slide-in. With fillTime 1 that is 0.7 s after the delay.
		Invoke("StartStream", fillTime * 0.7f + delay);
	}
	
	public void FillCup()
	{
		coffee.rectTransform.DOKill();
		coffee.rectTransform.DOLocalMoveX(coffeeTop, fillTime).SetEase(Ease.Linear);
		Sequence seq = DOTween.Sequence();
		seq.Append(coffee.rectTransform.DOLocalRotate(new Vector3(0f, 0f, shakeAngle), fillTime / 8f));
		seq.Append(coffee.rectTransform.DOLocalRotate(new Vector3(0f, 0f, -shakeAngle), fillTime / 4f));
		seq.Append(coffee.rectTransform.DOLocalRotate(new Vector3(0f, 0f, 0f), fillTime / 8f));
		// Each pass lasts fillTime / 8 + fillTime / 4 + fillTime / 8 = fillTime / 2, so three yoyo
		// loops wobble for 1.5 fillTime.
		seq.SetLoops(3, LoopType.Yoyo);
		
		// The stream's top drops to streamMiddle during the last quarter of the fill.
		stream.rectTransform.DOLocalMoveY(streamMiddle, fillTime * 0.25f).SetDelay(fillTime * 0.75f);
	}
	
	void Update () 
	{
		// Pressing W replays the pour with no callback.
		if (Input.GetKeyDown(KeyCode.W))
		{
			ShowCup(null);
		}
	}

	public void StartStream()
	{
		SoundManager.PlaySound("PourCoffee");
		// With the numbers above, height = 774 - 258 * 1 * 0.5 = 645 during the pour. It then
		// shrinks to 645 - 258 = 387 over fillTime while the cup fills.
		float height = streamStartHeight - streamSpeed * pourTime * 0.5f;
		
		stream.rectTransform.DOSizeDelta(new Vector2(stream.rectTransform.sizeDelta.x, height), pourTime).SetEase(Ease.Linear);
		stream.rectTransform.DOSizeDelta(new Vector2(stream.rectTransform.sizeDelta.x, height - streamSpeed * fillTime), fillTime).SetEase(Ease.Linear).SetDelay(pourTime);
		stream.rectTransform.DOLocalMoveY(streamBottom, pourTime).SetEase(Ease.Linear).OnComplete(FillCup);
		stream.rectTransform.DOScaleX(0.5f, fillTime * 0.4f).SetDelay(pourTime + fillTime * 0.6f).SetEase(Ease.InBack);
		stream.rectTransform.DOScale(Vector3.zero, pourTime * 2f).SetDelay(pourTime + fillTime).SetEase(Ease.Linear);
		// HideCup fires when the fade ends. With pourTime 1 and fillTime 1, that is 1 + 1 + 0.4 +
		// 1.5 = 3.9 s after StartStream.
		stream.DOFade(0f, fillTime * 0.4f + pourTime * 1.5f).SetDelay(pourTime + fillTime).OnComplete(HideCup);
	}
	
	public void HideCup()
	{
		if (callback != null)
		{
			callback();
		}
		
		// Leaves past the right edge, mirroring the left start position set in ResetCup.
		cupImage.transform.DOLocalMoveX(
			(transform as RectTransform).rect.width / 2f + cupImage.sizeDelta.x,
			fillTime * 0.65f
		).SetEase(Ease.InOutQuad);
	}
}
