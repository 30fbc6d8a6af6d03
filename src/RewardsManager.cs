/*
 * Puts the cup and the bag in their off-screen start state without starting any animation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RewardsManager : MonoBehaviour
{
	public FillingCup cup;
	public CoffeeBag bag;
	
	public void Init()
	{
		cup.ResetCup();
		bag.ResetBag();
	}
}
