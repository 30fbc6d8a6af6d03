/*
 * Shows the coffee and cups counts reported by CurrencyManager events and pops the panel in once
 * both labels hold text. The setters write a label only when the value differs from the last one
 * shown and mayUpdate is true. Otherwise the value waits in newCoffeeCount or newCupsCount until
 * mayUpdate is set true again.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;

public class CurrencyPanel : MonoBehaviour 
{
	public Vector3 maxScale;

	public Text coffeeLabel;
	public Text cupsLabel;
	public Image coffeeBack;
	public Image cupsBack;

	private bool isUpdated;

	/// <summary>
	/// Starting at -1 lets a first reported value of 0 count as a change.
	/// </summary>
	public int lastCoffeeCount = -1;
	public int lastCupsCount = -1;

	public int newCoffeeCount = -1;
	public int newCupsCount = -1;


	protected bool _mayUpdate = true;

	public int coffeeCount
	{
		set
		{
			newCoffeeCount = value;
			if (value != lastCoffeeCount && mayUpdate)
			{
				UpdateLabel(coffeeLabel, value);
				lastCoffeeCount = value;
			}
		}
	}


	public int cupsCount
	{
		set
		{
			newCupsCount = value;

			if (value != lastCupsCount && mayUpdate)
			{
				UpdateLabel(cupsLabel, value);
				lastCupsCount = value;
			}
		}
	}


	/// <summary>
	/// With mayUpdate false, setting coffeeCount to 5 only stores 5; setting mayUpdate true then
	/// replays it and the label shows 5.
	/// </summary>
	public bool mayUpdate
	{
		set { 
			_mayUpdate = value;
			if (_mayUpdate)
			{
				if (newCoffeeCount != lastCoffeeCount)
				{
					coffeeCount = newCoffeeCount;
				}

				if (newCupsCount != lastCupsCount)
				{
					cupsCount = newCupsCount;
				}
			}
		}
		get { return _mayUpdate; }
	}


	public void SetVisible(bool visible)
	{
		transform.DOKill();

		// After the first event only one label has text, so isUpdated is cleared and the next
		// event of the other kind shows the panel.
		if (cupsLabel.text == string.Empty || coffeeLabel.text == string.Empty)
		{
			isUpdated = false;
			return;
		}

		transform.DOScale(visible ? maxScale : Vector3.zero, 0.35f).SetEase(visible ? Ease.OutBack : Ease.InBack);
	}


	public void OnCoffeeUpdated(NetworkEventArgs a)
	{
		LongValueArgs eArgs = a as LongValueArgs;
		coffeeCount = (int)eArgs.val;

		if (!isUpdated)
		{
			isUpdated = true;
			SetVisible(true);
		}
	}


	public void OnCupsUpdated(NetworkEventArgs a)
	{
		LongValueArgs eArgs = a as LongValueArgs;
		cupsCount = (int)eArgs.val;

		if (!isUpdated)
		{
			isUpdated = true;
			SetVisible(true);
		}
	}


	void Awake()
	{
		Init();
	}


	protected void Init()
	{
		isUpdated = false;

		maxScale = transform.localScale;
		transform.localScale = Vector3.zero;

		CurrencyManager.coffeeChangedDelegate += OnCoffeeUpdated;
		CurrencyManager.cupsChangedDelegate += OnCupsUpdated;
	}


	void OnDestroy()
	{
		CurrencyManager.coffeeChangedDelegate -= OnCoffeeUpdated;
		CurrencyManager.cupsChangedDelegate -= OnCupsUpdated;
	}


	public void UpdateLabel(Text label, int value)
	{
		label.text = value.ToString();
	}
}
