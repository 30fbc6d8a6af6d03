/*
 * Splits the favorites database into pages that fit maxHeight, measuring each phrase with a shared
 * text generator. The pages are shown through blocks arranged as a carousel inside content: the
 * current block sits at x 0 and its neighbours at minus and plus width. A page change slides
 * content by one width, reloads the block that becomes the new far neighbour and advances
 * currentBlockIndex at once. OnMoveCompleted then repositions the blocks and returns content to 0.
 * Init runs when the database loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class FavoritesManager : MonoBehaviour {

	public RectTransform content;
	public FavoritesBlock[] blocks;
	public int currentBlockIndex;
	public float width, textWidth;
	public Text sampleText;
	public VerticalLayoutGroup listLayout;
	public HorizontalLayoutGroup itemInnerLayout, itemOuterLayout;
	public float maxHeight = 660f;
	public float minItemHeight = 80;
	public float moveTime = 0.5f;
	protected List<FavoritesPage> pages;
	protected TextGenerator generator;
	protected TextGenerationSettings settings;
	protected int swapSearchDepth;
	public GameObject placeholder;

	public FavoritesPage GetPage(int index) {
		if( index >= 0 && index < pages.Count ) {
			return pages[ index ];
		}

		return null;
	}

	public static string GetFavoritesPhrase( FavoritesEntry entry ) {
		var answer = TextsDatabase.GetAnswer( entry.answerId );
		var question = TextsDatabase.GetQuestion( entry.questionId );
		return question.Replace( TextsDatabase.gapString, answer );
	}

	protected void InitTextGenerator() {
		// textWidth is the content width less the item's inner left and right padding. The 300
		// height only seeds the settings, and generateOutOfBounds keeps taller text measurable.
		textWidth = ( content.transform as RectTransform ).sizeDelta.x - itemInnerLayout.padding.left - itemInnerLayout.padding.right;
		generator = sampleText.cachedTextGenerator;
		settings = sampleText.GetGenerationSettings( new Vector2( textWidth, 300 ) );
		settings.generateOutOfBounds = true;
		settings.updateBounds = true;
	}

	protected float spacing { get {
		return itemOuterLayout.padding.top + itemOuterLayout.padding.bottom;
	} }

	public void GeneratePages() {
		InitTextGenerator();
		pages = new List<FavoritesPage>();

		float currentHeight = 0;
		int pageNo = 0;
		int pageFirstItem = 0;
		for( int i = 0; i < FavoritesDatabase.itemCount; i++ ) {
			var newHeight = GetItemHeight( GetFavoritesPhrase( FavoritesDatabase.GetEntry( i ) ) );
			// Greedy fill. With maxHeight 660 and 600 used, a 120-tall item overflows, and because
			// 600 + 80 exceeds 660 a page closes before it. If room for a minimum item remained,
			// up to swapSearchDepth later entries are tried, and the first that fits is swapped
			// into position i, which reorders the database.
			if( currentHeight + newHeight > maxHeight ) {
				// try to place one of user's favorites into remaining space
				var doAddNewPage = true;
				if( ( currentHeight + minItemHeight ) < maxHeight ) {
					for( int j = 1; j <= swapSearchDepth; j++ ) {
						var swapEntry = GetFavoritesPhrase( FavoritesDatabase.GetEntry( i + j ) );
						var swapHeight = GetItemHeight( swapEntry );
						if( ( currentHeight + swapHeight ) < maxHeight ) {
							FavoritesDatabase.SwapItems( i, i + j );
							currentHeight += swapHeight + spacing;
							doAddNewPage = false;
							break;
						}
					}
				}

				if( doAddNewPage ) {
					// The closed page covers pageFirstItem through i - 1 inclusive. Item i opens
					// the next page with its own height already counted.
					pages.Add( new FavoritesPage( pageNo++, pageFirstItem, i - 1, i - pageFirstItem ) );
					pageFirstItem = i;
					currentHeight = newHeight + spacing;
				}
			} else {
				currentHeight += newHeight + spacing;
			}
		}
	
		// The trailing page holds whatever remains. With no items nothing is added, and the
		// placeholder shows instead.
		if( pageFirstItem < FavoritesDatabase.itemCount ) {
			pages.Add( new FavoritesPage( pageNo++, pageFirstItem, FavoritesDatabase.itemCount - 1, FavoritesDatabase.itemCount - pageFirstItem ) );
		}

		if( FavoritesDatabase.itemCount == 0 ) {
			placeholder.SetActive( true );
		} else {
			placeholder.SetActive( false );
		}
	}

	public void RemoveEntry( FavoritesEntry entry ) {
		// A removal from the side takes the entry out of the database; after the like panel's
		// unlike it is gone already.
		if( FavoritesDatabase.ContainsEntry( entry ) ) {
			FavoritesDatabase.RemoveEntry( entry );
		}
		// Pages are rebuilt from scratch and each block is reloaded with the page number it
		// already showed, so a removal pulls later items forward. Only the current block receives
		// true as the second argument.
		GeneratePages();

		for( int i = 0; i < blocks.Length; i++ ) {
			blocks[ i ].InitWithPage( GetPage( blocks[ i ].pageNumber ), i == currentBlockIndex );
		}

		currentItem.UnshadowItems();
	}

	public float GetItemHeight( string text ) {
		return Mathf.Max( minItemHeight, generator.GetPreferredHeight( text, settings ) + itemInnerLayout.padding.top + itemInnerLayout.padding.bottom );
	}

	public void Init() {
		// maxHeight is recomputed here as the content height minus the first block's top padding,
		// replacing the inspector value.
		maxHeight = content.sizeDelta.y - blocks[ 0 ].GetComponent<VerticalLayoutGroup>().padding.top;
		GeneratePages();

		for( int i = 0; i < blocks.Length; i++ ) {
			blocks[ i ].manager = this;
			blocks[ i ].ResetParameters();
			blocks[ i ].InitWithPage( GetPage( i ) );
		}

		blocks[ 1 ].transform.localPosition = new Vector3( width, blocks[ 1 ].transform.localPosition.y, blocks[ 1 ].transform.localPosition.z );
		blocks[ 2 ].transform.localPosition = new Vector3( width * 2.0f, blocks[ 2 ].transform.localPosition.y, blocks[ 2 ].transform.localPosition.z );
		currentBlockIndex = 0;
	}

	void Awake() {
		FavoritesDatabase.onDatabaseLoaded += Init;
	}

	void Update() {
	}

	protected FavoritesBlock nextItem { get {
		int nextIndex = ( currentBlockIndex + 1 ) % blocks.Length;
		return blocks[ nextIndex ];
	} }

	protected FavoritesBlock prevItem { get {
		// C# remainder keeps the sign, so with three blocks and index 0, -1 % 3 gives -1, which is
		// corrected to 2.
		int prevIndex = ( currentBlockIndex - 1 ) % blocks.Length;
		if( prevIndex < 0 ) {
			prevIndex += blocks.Length;
		} 
		return blocks[ prevIndex ];
	} }

	protected FavoritesBlock currentItem { get {
		return blocks[ currentBlockIndex ];
	} }

	public void MoveForward() {
		if( currentItem.pageNumber >= ( pages.Count - 1 ) ) {
			return;
		}

		if( DOTween.IsTweening( content ) ) {
			return;
		}

		float newX = width;
		// Duration scales with the remaining distance. With width 1000 and content already at
		// -400, the move takes (1000 - 400) / 1000 * 0.5 = 0.3 seconds.
		float moveTimeCurrent = ( newX - Mathf.Abs( content.transform.localPosition.x ) ) / newX * moveTime;
		content.DOLocalMoveX( -newX, moveTimeCurrent, true ).OnComplete( OnMoveCompleted );
		currentItem.UnshadowItems();
		// After the rotation the previous block becomes the next one, so it is loaded with the
		// page after the current next block. The index then advances before the tween ends, and
		// OnMoveCompleted uses the new index.
		prevItem.InitWithPage( GetPage( nextItem.pageNumber + 1 ) );
		currentBlockIndex = ( currentBlockIndex + 1 ) % blocks.Length;
	}

	public void MoveBackward() {
		if( currentItem.pageNumber == 0 ) {
			return;
		}

		if( DOTween.IsTweening( content ) ) {
			return;
		}

		float newX = width;
		float moveTimeCurrent = ( newX - Mathf.Abs( content.transform.localPosition.x ) ) / newX * moveTime;
		content.DOLocalMoveX( newX, moveTimeCurrent, true ).OnComplete( OnMoveCompleted );
		nextItem.InitWithPage( GetPage( prevItem.pageNumber - 1 ) );
		currentBlockIndex = ( currentBlockIndex - 1 ) % blocks.Length;
		if( currentBlockIndex < 0 ) {
			currentBlockIndex += blocks.Length;
		}
	}

	public void MoveToCenter() {
		if( DOTween.IsTweening( content ) ) {
			return;
		}
	
		float newX = 0;
		float moveTimeCurrent = Mathf.Abs( content.transform.localPosition.x ) / width * moveTime;
		content.DOLocalMoveX( newX, moveTimeCurrent, true ).OnComplete( OnMoveCompleted );
	}

	public void OnMoveCompleted() {
		// Content is at plus or minus one width here. Placing the new current block at 0 and
		// resetting content to 0 therefore leaves the screen unchanged.
		SetBlockPosition( currentItem, 0 );
		SetBlockPosition( prevItem, -1 );
		SetBlockPosition( nextItem, 1 );
		content.localPosition = new Vector3( 0, content.transform.localPosition.y, content.transform.localPosition.z );
	}

	public void SetBlockPosition( FavoritesBlock block, int positionIndex ) {
		block.transform.localPosition = new Vector3( width * positionIndex, block.transform.localPosition.y, block.transform.localPosition.z );
	}

	protected bool isDragging;
	public void OnDragStarted() {
		isDragging = true;
	}

	public void OnContentDragged( BaseEventData data ) {
		float leftDrag = -width;
		float rightDrag = width;
		// The first page cannot be pulled right and the last page cannot be pulled left, so
		// content stays within one width of center.
		if( currentItem.pageNumber == 0 ) {
			rightDrag = 0;
		}

		if( currentItem.pageNumber >= ( pages.Count - 1 ) ) {
			leftDrag = 0;
		}

		if( isDragging ) {
			var localPos = content.transform.localPosition;
			localPos.x += ( data as PointerEventData ).delta.x;
			localPos.x = Mathf.Clamp( localPos.x, leftDrag, rightDrag );
			content.transform.localPosition = localPos;
			// Passing half a width ends the drag early, so the page change starts without waiting
			// for release.
			if( shouldEndDrag ) {
				OnDragEnded();
			}
		}
	}

	public void OnDragEnded() {
		isDragging = false;
		CheckDragPosition();
	}

	protected bool shouldEndDrag { get {
		float newX = content.localPosition.x;
		return ( ( newX > ( width * 0.5f ) ) || ( newX < ( -width * 0.5f ) ) );
	} }

	protected void CheckDragPosition() {
		float newX = content.localPosition.x;
		// Releasing beyond a quarter width turns the page. With width 1000, x 300 moves back, x
		// -300 moves forward and x -200 returns to center.
		if( newX > ( width * 0.25f ) ) {
			MoveBackward();
		} else if( newX < ( -width * 0.25f ) ) {
			MoveForward();
		} else {
			MoveToCenter();
		}
	}

	public void OnBackPressed() {
		currentItem.UnshadowItems();
	}
}

public class FavoritesPage {
	public int pageNumber;
	public int firstItem;
	public int lastItem;
	public int itemsCount;

	public FavoritesPage( int number, int first, int last, int count ) {
		pageNumber = number;
		firstItem = first;
		lastItem = last;
		itemsCount = count;
	}

	public override string ToString() {
		return string.Format( "{0} : {1} - {2} ( {3} )", pageNumber, firstItem, lastItem, itemsCount );
	}
}
