/*
 * A component whose Start and Update are empty; it holds no state or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameplayUI : MonoBehaviour
{
	void Start()
	{
		
	}
	
	void Update()
	{

	}
}
