/*
 * Changes a full-screen background by swapping two stacked sprite renderers with a random
 * transition. ChangeBackground picks a new index, loads that sprite into the back renderer and
 * plays a DOTween sequence that moves the front one away. When the sequence completes, the old
 * sprite is unloaded, the two renderer references are swapped and every transform returns to rest.
 * The newIndex getter advances currentBackground so that two picks in a row differ.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour {
     
	public SpriteRenderer frontImage;
	public SpriteRenderer backImage;
	/// <summary>
	/// ChangeBackground casts a random int to this enum, so the declaration order decides the
	/// mapping: 0 is Fall and 5 is PushVer.
	/// </summary>
	public enum ChangeAnimation
	{
		Fall, RotateY, RotateX, RotateZ,
		PushHor, PushVer, 
	}

	public Transform anchor;

	protected float height = 20.48f;
	protected float width = 15.36f;

	public float transitionTime = 0.5f;

	public static List<string> backgroundPaths = new List<string>()
	{
		"Backgrounds/bg_1",
		"Backgrounds/bg_2",
		"Backgrounds/bg_3",
		"Backgrounds/bg_4",
		"Backgrounds/bg_5",
		"Backgrounds/bg_6",
		"Backgrounds/bg_7",
		"Backgrounds/bg_8",
		"Backgrounds/bg_9",
		"Backgrounds/bg_10",
		"Backgrounds/bg_11",
		"Backgrounds/bg_12",
		"Backgrounds/bg_13",
		"Backgrounds/bg_14",
		"Backgrounds/bg_15"
	};

	public static List<float> backgroundOffsets = new List<float>()
	{
		2.45f,
		0.63f,
		-1.69f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f,
		0.0f
	};
		
	public Vector3 defaultPosition = new Vector3(0,0,0);

	protected int currentBackground = -1;

	public static int GetRandomBackgroundIndex()
	{
		return UnityEngine.Random.Range(0, backgroundPaths.Count);
	}


	public static Sprite GetBackground(int index)
	{
		return LoadSprite(index);
	}


	/// <summary>
	/// Any index outside the list returns 0; for example, GetOffset(0) is 2.45 and GetOffset(15) is
	/// 0.
	/// </summary>
	public static float GetOffset(int index)
	{
		if (index >= 0 && index < backgroundOffsets.Count)
		{
			return backgroundOffsets[index];
		}
		return 0;
	}


	public void Init()
	{
		ResetBackgrounds();
		frontImage.sprite = LoadSprite(newIndex);
	}


	protected void ResetBackgrounds()
	{
		// OnAnimationFinished swaps the references before calling this, so the sprite just
		// revealed is drawn on top.
		frontImage.sortingOrder = 0;
		backImage.sortingOrder = -1;

		// Running tweens are killed first; otherwise they would keep moving the transforms after
		// they are reset.
		frontImage.transform.DOKill();
		backImage.transform.DOKill();

		frontImage.transform.SetParent(transform);
		backImage.transform.SetParent(transform);

		anchor.transform.localPosition = Vector3.zero;
		frontImage.transform.localPosition = defaultPosition;
		backImage.transform.localPosition = defaultPosition;

		anchor.transform.localEulerAngles = Vector3.zero;
		frontImage.transform.localEulerAngles = Vector3.zero;
		backImage.transform.localEulerAngles = Vector3.zero;

		anchor.transform.localScale = Vector3.one;
		frontImage.transform.localScale = Vector3.one;
		backImage.transform.localScale = Vector3.one;
	}


	/// <summary>
	/// Reading this has a side effect: it draws a random index different from currentBackground and
	/// stores it there, so two reads give two different picks. The loop can end only if
	/// backgroundPaths has at least two entries.
	/// </summary>
	protected int newIndex
	{
		get
		{
			int i = UnityEngine.Random.Range(0, backgroundPaths.Count);
			while (i == currentBackground)
			{
				i = UnityEngine.Random.Range(0, backgroundPaths.Count);
			}

			currentBackground = i;

			return i;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.B))
		{
			ChangeBackground();
		}
	}

	public void ChangeBackground()
	{
		SetBackground(newIndex);
		int index = UnityEngine.Random.Range(0, Enum.GetValues(typeof(ChangeAnimation)).Length);
		PlayChangeAnimation((ChangeAnimation)index);
	}


	public void SetBackground(int index)
	{
		backImage.sprite = LoadSprite(index);
	}


	public static Sprite LoadSprite(int index)
	{
		return Resources.Load<Sprite>(backgroundPaths[index]);
	}


	public void UnloadSprite(SpriteRenderer r)
	{
		var sp = r.sprite;
		r.sprite = null;
		Resources.UnloadAsset(sp);
	}


	public void PlayChangeAnimation(ChangeAnimation type)
	{
		Sequence s = DOTween.Sequence();
		var angle = UnityEngine.Random.Range(0, 1.0f) < 0.5f ? -90 : 90;

		switch (type)
		{
		case ChangeAnimation.Fall:
			// The anchor sits at the image's bottom edge, -10.24 for a height of 20.48. Parenting
			// keeps the front image's world position, so rotating the anchor 90° about X tips the
			// image over that edge, and it is then squashed flat over 0.25 s.
			anchor.localPosition = new Vector3(0, -height/2, 0);
			frontImage.transform.SetParent(anchor);
			s.Append(anchor.DOLocalRotate(new Vector3(90, 0, 0), transitionTime, RotateMode.Fast).SetEase(Ease.OutBounce));
			s.Append(anchor.DOScaleY(0, 0.25f));
			break;

		case ChangeAnimation.RotateX:
			// Adds ±450° about local X while the X scale shrinks to zero over the second half.
			// With transitionTime 0.5, the spin runs from 0 to 0.5 s and the shrink from 0.25 to
			// 0.5 s.
			s.Append(frontImage.transform.DOLocalRotate(new Vector3(angle*5, 0, 0), transitionTime, RotateMode.LocalAxisAdd).SetEase(Ease.InBack));
			s.Insert(transitionTime * 0.5f, frontImage.transform.DOScaleX(0, transitionTime * 0.5f));
			break;

		case ChangeAnimation.RotateY:
			s.Append(frontImage.transform.DOLocalRotate(new Vector3(0, angle*5, 0), transitionTime, RotateMode.LocalAxisAdd).SetEase(Ease.InBack));
			s.Insert(transitionTime * 0.5f, frontImage.transform.DOScaleY(0, transitionTime * 0.5f));
			break;

		case ChangeAnimation.RotateZ:
			s.Append(
				frontImage.transform.DOLocalRotate(new Vector3(0, 0, angle*6), transitionTime, RotateMode.LocalAxisAdd).SetEase(Ease.InSine));
			s.Insert(0, frontImage.transform.DOScale(Vector3.zero, transitionTime).SetEase(Ease.InSine));
			break;

		case ChangeAnimation.PushHor:
			
			// The back image starts one width off-screen on the side given by the angle's sign.
			// With transitionTime 0.5, from 0 to 0.3 s the back peeks in by 30% of the width while
			// the front gives way 30%, and both bounce back over two 0.15 s yoyo loops. From 0.3
			// to 0.5 s the back slides to centre and the front slides fully off.
			backImage.transform.localPosition = new Vector3(Mathf.Sign(angle) * width, 0, 0);
			s.Append(backImage.transform.DOLocalMove(new Vector3(Mathf.Sign(angle) * width * 0.7f, 0, 0), transitionTime * 0.3f).SetEase(Ease.InSine).SetLoops(2, LoopType.Yoyo));
			s.Insert(0, frontImage.transform.DOLocalMove(new Vector3(-Mathf.Sign(angle) * width * 0.3f, 0, 0), transitionTime * 0.3f).SetEase(Ease.InSine).SetLoops(2, LoopType.Yoyo));
			s.Append(backImage.transform.DOLocalMove(new Vector3(0, 0, 0), transitionTime * 0.4f));
			s.Insert(transitionTime * 0.6f, frontImage.transform.DOLocalMove(new Vector3(-Mathf.Sign(angle) * width, 0, 0), transitionTime * 0.4f));
			break;

		case ChangeAnimation.PushVer:
			// Same moves as PushHor, along Y and using height as the distance.
			backImage.transform.localPosition = new Vector3(0, Mathf.Sign(angle) * height, 0);
			s.Append(backImage.transform.DOLocalMove(new Vector3(0, Mathf.Sign(angle) * height * 0.7f, 0), transitionTime * 0.3f).SetEase(Ease.InSine).SetLoops(2, LoopType.Yoyo));
			s.Insert(0, frontImage.transform.DOLocalMove(new Vector3(0, -Mathf.Sign(angle) * height * 0.3f, 0), transitionTime * 0.3f).SetEase(Ease.InSine).SetLoops(2, LoopType.Yoyo));
			s.Append(backImage.transform.DOLocalMove(new Vector3(0, 0, 0), transitionTime * 0.4f));
			s.Insert(transitionTime * 0.6f, frontImage.transform.DOLocalMove(new Vector3(0, -Mathf.Sign(angle) * height, 0), transitionTime * 0.4f));
			break;

		default:
			throw new ArgumentOutOfRangeException();
		}

		s.OnComplete(OnAnimationFinished);
	}


	protected void OnAnimationFinished()
	{
		// The sprite leaving the screen is unloaded, and its renderer becomes the back one for the
		// next SetBackground.
		UnloadSprite(frontImage);

		SpriteRenderer oldBack = frontImage;
		frontImage = backImage;
		backImage = oldBack;

		ResetBackgrounds();
	}
}
