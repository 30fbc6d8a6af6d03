/*
 * Shows one favorite phrase with its answer highlighted, plus a shadow overlay and a like panel.
 * Init fills the text and flags SelectWords to run in LateUpdate, which places one highlight
 * rectangle behind each wrapped line of the answer and then colors it. Hide shrinks scale, padding
 * and preferred height together so the parent layout closes the gap. When that finishes, the block
 * moves the item to the bottom and deactivates it for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FavoritesItem : MonoBehaviour {

	public FavoritesBlock block;
	public Text myText;
	public RectTransform panel; 
	public HorizontalLayoutGroup innerGroup;
	public HorizontalLayoutGroup outerGroup;
	public LayoutElement dynamicLayoutElement;
	public LayoutElement staticLayoutElement;
	public Image shadowImage;
	public LikePanel likePanel;
	public float shadowAlpha = 0.25f;
	public float hideTime;
	/// <summary>
	/// firstChar and lastChar index the answer inside the displayed text, and lastChar is one past
	/// its final character.
	/// </summary>
	protected int firstChar;
	protected int lastChar;
	public RectTransform cursorPrefab;
	protected string phrase;
	protected System.Collections.Generic.List<RectTransform> cursors = new System.Collections.Generic.List<RectTransform>();
	public string selectionColor;
	protected float cursorHeight = 80.0f;
	protected FavoritesEntry entry;

	protected bool doSelectWords = false;
	// Use this for initialization
	void Start () {
		isAvailable = true;
	}

	public bool isAvailable { get; set; }

	public void ResetParameters() {
		innerGroup.padding = new RectOffset( 20, 20, 10, 10 );
		outerGroup.padding = new RectOffset( 0, 0, 10, 10 );
		dynamicLayoutElement.enabled = false;
		staticLayoutElement.enabled = true;
		isAvailable = true;
	}

	/// <summary>
	/// Hide clears isAvailable until OnHideComplete sets it again, so a second press during the
	/// hide animation does nothing.
	/// </summary>
	public void RemoveSelf() {
		if( isAvailable ) {
			likePanel.Hide();
			Hide();
			block.manager.RemoveEntry( entry );
		}
	}

	/// <summary>
	/// A tap on an unshadowed item with a closed panel shadows the others and opens its own panel.
	/// Every other tap goes to the block's shadow handler.
	/// </summary>
	public void OnItemPressed () {
		if( !isShadowed ) {
			if( !likePanel.isShown ) {
				block.ShadowItems( this );
				likePanel.Show();
			} else {
				block.OnShadowItemPressed();
			}
		} else {
			block.OnShadowItemPressed();
		}
	}

	public void SetLikePanelVisible( bool visible ) {
		if( visible ) {
			likePanel.Show();
		} else {
			likePanel.Hide();
		}
	}

	protected void OnHideComplete() {
		block.MoveItemToBottom( this );
		isAvailable = true;
		gameObject.SetActive( false );
	}

	// Hiding animation for preferred height adjustments
	public void Hide() {
		var layoutEase = Ease.InCubic;
		// Scale, both paddings and the dynamic preferred height all tween over hideTime with one
		// ease, so the layout group shrinks the slot while the item shrinks. Only the scale tween
		// calls OnHideComplete.
		transform.DOScale( Vector3.zero, hideTime ).SetEase( layoutEase ).OnComplete( OnHideComplete );
		var innerPadding = new RectOffset( 20, 20, 0, 0 );
		var outerPadding = new RectOffset( 0, 0, 0, 0 );
		DOTween.To( () => innerGroup.padding, x => innerGroup.padding = x, innerPadding, hideTime ).SetEase( layoutEase );
		DOTween.To( () => outerGroup.padding, x => outerGroup.padding = x, outerPadding, hideTime ).SetEase( layoutEase );
		// The dynamic element starts from the current height, so switching off the static element
		// causes no jump before the tween to zero.
		dynamicLayoutElement.preferredHeight = ( transform as RectTransform ).sizeDelta.y;
		dynamicLayoutElement.enabled = true;
		staticLayoutElement.enabled = false;
		DOTween.To( () => dynamicLayoutElement.preferredHeight, x => dynamicLayoutElement.preferredHeight = x, 0, hideTime ).SetEase( layoutEase );
		isAvailable = false;
	}

	public bool isShadowed { get; protected set; }

	public void SetShadowActive( bool active ) {
		isShadowed = active;
		shadowImage.DOKill();
		shadowImage.DOFade( active ? shadowAlpha : 0.0f, 0.25f );
	}

	public void Init( FavoritesEntry entry, bool animated = false ) {
		ResetParameters();

		if( animated ) {
			if( transform.localScale == Vector3.zero ) {
				transform.DOScale( Vector3.one, hideTime );
			}
		} else {
  		transform.localScale = Vector3.one;
		}

		this.entry = entry;
		var answer = TextsDatabase.GetAnswer( entry.answerId );
	
		myText.text = FavoritesManager.GetFavoritesPhrase( entry );
		phrase = answer;
		doSelectWords = true;
		likePanel.Init( entry );
		likePanel.unlikeCallback = () => {
			Hide();
			block.manager.RemoveEntry( entry );
		};
		likePanel.shareCallback = () => {
		  ShareController.Share( entry.questionId, entry.answerId, "meeee" );
		};
	}

	void LateUpdate() {
		if( doSelectWords ) {
			doSelectWords = false;
			SelectWords();
		}
	}

	public void SelectWords() {
		Canvas.ForceUpdateCanvases();
		firstChar = myText.text.IndexOf( phrase );
		lastChar = firstChar + phrase.Length;

	 	UICharInfo firstCharInfo;
		if( myText.cachedTextGenerator.GetCharactersArray().Length > firstChar ) {
			firstCharInfo = myText.cachedTextGenerator.GetCharactersArray()[ firstChar ];
		} else {
			Logger.LogError( "No text " + myText.text, LoggingType.Regular );
			return;
		}

		Vector2 lineStart = firstCharInfo.cursorPos;
		Vector2 lineEnd = firstCharInfo.cursorPos;

		int cursorIndex = 0;
		// Walks to one past the phrase end. Whenever cursorPos.y changes the text has wrapped, so
		// the span from lineStart to lineEnd becomes one rectangle, and reaching lastChar + 1
		// closes the final span. A phrase that wraps once therefore yields two rectangles. Indexes
		// past the generated characters reuse the last character.
		for( int charIndex = firstChar + 1; charIndex <= lastChar + 1; charIndex++ ) {
			UICharInfo charInfo;
			
			if( charIndex < myText.cachedTextGenerator.GetCharactersArray().Length ) {
				charInfo = myText.cachedTextGenerator.GetCharactersArray()[ charIndex ];
			} else {
				charInfo = myText.cachedTextGenerator.GetCharactersArray()[ myText.cachedTextGenerator.GetCharactersArray().Length - 1 ];
			}

			Vector2 nextPos = charInfo.cursorPos;
			if( ( nextPos.y != lineEnd.y ) || ( charIndex == ( lastChar + 1 ) ) ) {
				RectTransform cursor;
				// Rectangles are pooled: existing ones are reactivated in order, new ones are
				// instantiated only when the pool runs short, and leftovers are hidden after the
				// loop.
				if( cursorIndex >= cursors.Count ) {
					cursor = Instantiate<RectTransform>( cursorPrefab );
					cursors.Add( cursor );
				} else {
					cursor = cursors[ cursorIndex ];
					cursor.gameObject.SetActive( true );
				}
				cursorIndex++;
				cursor.SetParent( panel );
				cursor.localScale = Vector3.one;
				cursor.localEulerAngles = Vector3.zero;
				float border = 10;
				// Each rectangle is the span width plus 10 wide and fontSize plus 10 tall. It is
				// centered on the span, raised by a quarter border, and sent behind the text by
				// SetAsFirstSibling.
				cursor.sizeDelta = new Vector2( lineEnd.x - lineStart.x + border, myText.fontSize + border );
				cursor.localPosition = new Vector2( lineStart.x + ( lineEnd.x - lineStart.x ) / 2.0f, lineStart.y + border * 0.25f );
				cursor.SetAsFirstSibling();
				lineStart = charInfo.cursorPos;
				lineEnd = charInfo.cursorPos;
			} else {
				lineEnd = charInfo.cursorPos;
			}
		}

		for( int i = cursorIndex; i < cursors.Count; i++ ) {
			cursors[ i ].gameObject.SetActive( false );
		}

		// The color tag is inserted only after measuring, because its characters would otherwise
		// shift the glyph indices used above.
		myText.text = myText.text.Replace( phrase, string.Format( "<color={0}>{1}</color>", selectionColor, phrase ) );
	
	}

	void Update() {
		if( Input.GetKeyDown( KeyCode.I ) && ( dynamicLayoutElement == null ) ) {
			gameObject.AddComponent<LayoutElement>();
		}
	}
}
