/*
 * Places and sizes the favorites block from two tables looked up by the base class's key, then
 * raises favorites-entered and favorites-left events when the side loads and when the back action
 * fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class FavoritesBoxUI : BoxUI {
  public RectTransform favBlock;
  public RectTransform contentBlock;
  /// <summary>
  /// Both tables use the same keys, and favBlock and contentBlock receive one shared height, so the
  /// content block always matches its frame.
  /// </summary>
  protected Dictionary<float, float> shopPositionY = new Dictionary<float, float> { { 4.0f / 3.0f, 10f }, { 1.5f, 0f }, { 16.0f / 9.0f, 10f } };
  protected Dictionary<float, float> shopHeight = new Dictionary<float, float> { { 4.0f / 3.0f, 740f }, { 1.5f, 815f }, { 16.0f / 9.0f, 900f } };
  // Use this for initialization
  public override void Init( LobbyUI box ) {
    base.Init( box );
    float myY = -80f;
    shopPositionY.TryGetValue( key, out myY );
    favBlock.anchoredPosition = new Vector2( favBlock.anchoredPosition.x, myY );
    float height = 600f;
    shopHeight.TryGetValue( key, out height );
    favBlock.sizeDelta = new Vector2( favBlock.sizeDelta.x, height );
    contentBlock.sizeDelta = new Vector2( contentBlock.sizeDelta.x, height );
  }

  public void OnBackPressed() {
    EventManager.OnEvent( GameEvent.FavoritesLeft );
  }

  public override void OnSideLoaded() {
    base.OnSideLoaded();
    EventManager.OnEvent( GameEvent.FavoritesEntered );
  }
}
