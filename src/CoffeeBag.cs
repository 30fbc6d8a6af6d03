/*
 * Animates a UI bag that slides in from the left edge of this rect, tilts and squashes, spits a
 * row of seed images toward a target, then slides back out. ShowBag resets everything, starts the
 * slide-in and schedules Squeeze with Invoke. Squeeze builds one sequence that calls SpitSeeds
 * partway through and HideBag near the end. The callback given to ShowBag runs when the first
 * seed's flight ends. ResetBag cancels the pending Invoke and kills the tweens, so it can run at
 * any point.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CoffeeBag : MonoBehaviour
{
	public RectTransform bagImage;

	public Transform spitTarget;
	public Transform spitOrigin;
	public Transform spitParent;
	public RectTransform[] seeds;
	
	public Vector3 squeezeScale = new Vector3(1.1f, 0.9f, 1f);
	public Vector3 unsqueezeScale = new Vector3(0.9f, 1.1f, 1f);
	
	public float squeezeTime = 0.75f;
	
	public float spitTime = 0.5f;

	public float spitAngle = -15f;

	public TweenCallback callback;

	public float flyTime = 2f;

	/// <summary>
	/// Kept so ResetBag can kill a squeeze that is still running.
	/// </summary>
	protected Sequence squeezeSequence;

	void Update()
	{
		
	}
	
	public void ResetBag()
	{
		// Puts the bag fully past the left edge. For a rect width of 800 and a bag width of 200, x
		// = -400 - 200 = -600.
		bagImage.transform.localPosition = new Vector3(
			-(transform as RectTransform).rect.width / 2f - bagImage.sizeDelta.x, 
			0f, 0f
		);
		bagImage.transform.localScale = Vector3.one;
		bagImage.transform.localEulerAngles = Vector3.zero;
		
		// Kills running tweens and a pending squeeze so none moves the bag or seeds after the reset.
		CancelInvoke("Squeeze");
		squeezeSequence.Kill();
		bagImage.DOKill();
		for (var i = 0; i < seeds.Length; i++)
		{
			seeds[i].DOKill();
			seeds[i].transform.localPosition = Vector3.zero;
			seeds[i].transform.localScale = Vector3.zero;
		}
		
		// SpitSeeds moves spitOrigin under this transform, so the reset moves it back under
		// spitParent.
		spitOrigin.transform.SetParent(spitParent);
		spitOrigin.transform.localPosition = Vector3.zero;
	}
	
	public void ShowBag(TweenCallback callback, float delay = 0f)
	{
		this.callback = callback;
		
		ResetBag();
		bagImage.DOLocalMoveX(0f, spitTime).SetEase(Ease.OutSine).SetDelay(delay);
		// Squeeze starts before the slide ends. With spitTime 0.5 and no delay, it is invoked at
		// 0.225 s.
		Invoke("Squeeze", spitTime * 0.45f + delay);
	}
	
	protected void Squeeze()
	{
		Sequence seq = squeezeSequence = DOTween.Sequence();
		seq.Append(bagImage.DOLocalRotate(new Vector3(0f, 0f, spitAngle), squeezeTime).SetEase(Ease.OutBack));
		// Join returns the sequence, so SetDelay delays the whole sequence. With squeezeTime 0.75,
		// the tilt starts 0.525 s after Squeeze runs.
		seq.Join(bagImage.DOScale(squeezeScale, squeezeTime).SetEase(Ease.InSine)).SetDelay(squeezeTime * 0.7f);
		seq.AppendCallback(SpitSeeds);
		seq.Append(bagImage.DOScale(unsqueezeScale, squeezeTime).SetEase(Ease.OutSine));
		seq.AppendInterval(spitTime);
		seq.AppendCallback(HideBag);
		seq.Append(bagImage.DOScale(Vector3.one, squeezeTime).SetEase(Ease.OutSine));
	}
	
	protected void SpitSeeds()
	{
		spitOrigin.transform.SetParent(transform);
		
		for (var i = 0; i < seeds.Length; i++)
		{
			Sequence seq = DOTween.Sequence();
			// Seed launches are spread evenly over spitTime. With 4 seeds and spitTime 0.5, seed i
			// starts at i * 0.125 s.
			seq.AppendInterval(i * spitTime / seeds.Length);
			seq.Append(seeds[i].DOScale(Vector3.one, flyTime * 0.25f));
			seq.Join(seeds[i].DOMove(spitTarget.position, flyTime).SetEase(Ease.OutSine));
			// Each seed grows in the first quarter of flyTime, flies for all of it, and shrinks to
			// nothing in the last quarter.
			seq.Join(seeds[i].DOScale(Vector3.zero, flyTime * 0.25f).SetDelay(flyTime * 0.75f));
			
			// Only the first seed's sequence carries the callback, so it fires once per spit.
			if (i == 0 && callback != null)
			{
				seq.AppendCallback(callback);
			}
		}

		SoundManager.PlaySound("GiveBeans");
	}
	
	protected void HideBag()
	{
		bagImage.DOLocalMoveX(
			-(transform as RectTransform).rect.width / 2f - bagImage.sizeDelta.x,
			spitTime
		).SetEase(Ease.OutSine);
		bagImage.DOLocalRotate(Vector3.zero, spitTime);
	}
}
