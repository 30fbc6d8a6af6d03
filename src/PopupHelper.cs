/*
 * Provides a ShowPopup method whose body is empty, so calling it does nothing.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PopupHelper : MonoBehaviour {
    public void ShowPopup() { }
}
