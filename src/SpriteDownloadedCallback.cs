/*
 * Imports UnityEngine for Sprite and declares a void callback that takes one Sprite.
 */
using UnityEngine;

public delegate void SpriteDownloadedCallback(Sprite sprite);
