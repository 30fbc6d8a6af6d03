/*
 * Expands and collapses an action panel by tweening its height, and turns a like press into
 * removal of the entry followed by the unlike callback. Owners assign the callbacks, and null ones
 * are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LikePanel : MonoBehaviour {
	public Button shareButton;
	public Button likeButton;

	public float showTime = 0.5f;
	public float maxHeight = 150;
	public float minHeight;
	public DataChangedCallback likeCallback;
	public DataChangedCallback unlikeCallback;
	public DataChangedCallback shareCallback;

	protected FavoritesEntry entry;

	protected void InvokeCallback( DataChangedCallback callback ) {
		if( callback != null ) {
			callback();
		}
	}

	public virtual void OnSharePressed() {
		InvokeCallback( shareCallback );
	}

	/// <summary>
	/// The like button only removes. It acts only while the entry is still in the database, then
	/// runs unlikeCallback.
	/// </summary>
	public virtual void OnLikePressed() {
		if( FavoritesDatabase.ContainsEntry( entry ) ) {
			RemoveFavoritesItem();
		}
	}

	protected void AddFavoritesItem() {
		if( entry != null ) {
			FavoritesDatabase.AddEntry( entry );
			InvokeCallback( likeCallback );
		}
	}

	protected void RemoveFavoritesItem() {
		if( entry != null ) {
			FavoritesDatabase.RemoveEntry( entry );
			InvokeCallback( unlikeCallback );
		}
	}

	protected void ShareItem() {
		InvokeCallback( shareCallback );
	}

	public bool isShown { get; protected set; }

	public void ToggleShow() {
		if( isShown ) {
			Hide();
		} else {
			Show();
		}
	}

	public virtual void SetVisible( bool visible ) {
		isShown = visible;
		if( !visible ) {
			SetButtonsEnabled( false );
		}
		// The earlier size tween is killed so rapid toggles do not fight. Buttons turn off at once
		// when hiding, but turn on only when the show tween completes.
		transform.DOKill();
		( transform as RectTransform ).DOSizeDelta( new Vector2( ( transform as RectTransform ).sizeDelta.x, ( visible ? maxHeight : minHeight ) ), showTime ).OnComplete(() => {
		  SetButtonsEnabled( visible );
		});
	}

	public void Show() {
		SetVisible( true );
	}

	public void Hide() {
		SetVisible( false );
	}

	protected void SetButtonsEnabled( bool enabled ) {
		shareButton.enabled = enabled;
		likeButton.enabled = enabled;
	}

	public virtual void Init( FavoritesEntry entry ) {
		// Init snaps to the collapsed minHeight without animation and disables the buttons, so a
		// reused panel starts closed.
		SetButtonsEnabled( false );
		this.entry = entry;
		InitVisibility();
	}

	protected virtual void InitVisibility() {
		isShown = false;
		( transform as RectTransform ).sizeDelta = new Vector2( ( transform as RectTransform ).sizeDelta.x, minHeight );
	}
}
