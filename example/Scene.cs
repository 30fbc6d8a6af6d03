// The host's part of the game scene: makes the objects the scene holds and links their fields as
// the scene would. Engine fields left empty (Text, Image, RectTransform...) are filled by the
// engine stand-in; only the project's own components are linked here.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Builds the project's components one object each and keeps the ones the command runner
	/// reaches: Commands reads hand, answers, gameplayCamera and cameraTest to drag cards and open
	/// the camera test.
	/// </summary>
	public class Scene
	{
		public GameController game;
		public LobbyUI lobby;
		public GameplayManager gameplay;
		public Hand hand;
		public AnswersBlock answers;
		public DragController drag;
		public Camera gameplayCamera;
		public CameraTest cameraTest;

		/// <summary>Builds the scene with every service URL pointed at the server stand-in.</summary>
		public static Scene Build(string serverUrl)
		{
			// The Scene exists before the build callback runs, so Make can fill its fields on this
			// instance rather than on a new one.
			Scene scene = new Scene();
			Host.BuildScene(() => scene.Make(serverUrl));
			return scene;
		}

		static GameObject Obj(string name, Transform parent = null, bool active = true)
		{
			GameObject o = new GameObject(name);
			// Each object gets a RectTransform before it is parented, so UI components added later
			// find one on their own object.
			o.AddComponent<RectTransform>();
			// SetParent with false keeps the local position, rotation and scale, so values set
			// later are relative to the parent.
			if (parent != null) o.transform.SetParent(parent, false);
			// Activation comes last, so passing false (as MakeShare does for the share root)
			// leaves the object and everything later added under it inactive.
			o.SetActive(active);
			return o;
		}

		static T Add<T>(string name, Transform parent = null) where T : Component
		{
			// One new object per component, named after its role; that name is what a
			// "ObjectName/TypeName" command target matches.
			return Obj(name, parent).AddComponent<T>();
		}

		static T Side<T>(LobbyUI lobby, string name, Vector3 angle) where T : BoxUI
		{
			// Every lobby side is a child of the lobby and differs only in boxAngle: the six sides
			// here take zero or a 90 or 180 degree turn about the x or y axis.
			T side = Add<T>(name, lobby.transform);
			side.boxAngle = angle;
			return side;
		}

		void Make(string serverUrl)
		{
			Server server = Add<Server>("Server");
			server.rateInfoUrl = serverUrl + "/rate/app_status";
			// The connection manager shares the Server's object and takes the bare server URL.
			server.gameObject.AddComponent<ConnectionManager>().serverUrl = serverUrl;
			Add<ConfigLoader>("Config").configUrl = serverUrl + "/config";
			// A static field, set for every image manager; the {0} placeholder in the query stays
			// in the string as written.
			ImageManager.uploadUrl = serverUrl + "/upload?resize_width={0}&upload";

			LocalizationDatabase localization = Add<LocalizationDatabase>("Localization");
			localization.defaultCSV = Resources.Load<TextAsset>("Localization/default");
			SoundManager sound = Add<SoundManager>("Sound");
			List<Sound> sounds = new List<Sound>();
			// Eight effects by name with no SoundClip type set, then one entry per SoundClip
			// value; each clip is loaded from Resources/Sounds under its name.
			foreach (string name in new[] { "ButtonPress", "BuyItem", "ChangeCards", "DealCards", "GiveBeans", "LoseSound", "PlayCard", "PourCoffee" })
				sounds.Add(new Sound { name = name, clip = Resources.Load<AudioClip>("Sounds/" + name), isEffect = true });
			foreach (SoundClip clip in System.Enum.GetValues(typeof(SoundClip)))
				sounds.Add(new Sound { name = clip.ToString(), type = clip, clip = Resources.Load<AudioClip>("Sounds/" + clip), isEffect = clip != SoundClip.MapMusic && clip != SoundClip.GameplayMusic });
			sound.sounds = sounds.ToArray();
			Add<AdsManager>("Ads");
			Add<PauseWatcher>("PauseWatcher");

			game = Add<GameController>("GameController");
			game.lobbyCamera = Add<Camera>("LobbyCamera");
			gameplayCamera = game.gameplayCamera = Add<Camera>("GameplayCamera");
			// At z -10 the camera sits in front of the answer slot (z 0.5) and the drag plane (z
			// 1.5), which Commands projects to screen points through this camera.
			gameplayCamera.transform.position = new Vector3(0, 0, -10);
			game.lobbyRoot = Obj("LobbyRoot").transform;
			game.gameplayRoot = Obj("GameplayRoot").transform;
			game.friendsManager = Add<FriendsManager>("Friends");
			game.popupMessage = Add<PopupMessage>("Popup");
			game.loginScreen = Add<LoginScreen>("LoginScreen", game.lobbyRoot);
			game.loginScreen.objects = new[] { Obj("SkipButton", game.loginScreen.transform).transform, Obj("LogInButton", game.loginScreen.transform).transform };
			// The login screen's two buttons are made first, then the screen is hidden.
			game.loginScreen.gameObject.SetActive(false);

			// These three need game, its roots and gameplayCamera already set above, so they come
			// after them.
			MakeLobby();
			MakeGameplay();
			MakeShare();
			cameraTest = Add<CameraTest>("CameraTest");
			// Stays hidden until the "camera-test" command activates it.
			cameraTest.gameObject.SetActive(false);
			Add<RatePopup>("RatePopup").storeUrl = "https://play.google.com/store/apps/details?id=com.card.game.goatinbox";
		}

		void MakeLobby()
		{
			lobby = Add<LobbyUI>("Lobby", game.lobbyRoot);
			game.lobby = lobby;
			lobby.gameController = game;
			lobby.currency = Add<CurrencyPanel>("Currency", lobby.transform);
			lobby.main = Side<BoxUI>(lobby, "MainSide", Vector3.zero);

			RandomGameUI random = Side<RandomGameUI>(lobby, "GameSide", new Vector3(0, 90, 0));
			lobby.game = random;
			random.players = new List<PlayerView>();
			for (int i = 0; i < 5; i++) random.players.Add(View("Player" + i, random.transform));
			random.playerViewScale = 1;
			random.mode = Add<ModeSelector>("Modes", random.transform);
			random.mode.gameUI = random;
			random.mode.buttons = new[] { Obj("Classic", random.mode.transform).transform, Obj("Survival", random.mode.transform).transform, Obj("Reverse", random.mode.transform).transform };
			random.inviteFriends = Add<FriendsInviteUI>("InviteFriends", random.transform);
			random.inviteFriends.gameUI = random;
			// With a null parent the friend view is a root object before MakePrefab takes it; the
			// six grid views below are parented normally.
			random.inviteFriends.prefab = Host.MakePrefab(View("FriendView", null));
			random.inviteFriends.views = new List<PlayerView>();
			random.inviteFriends.grid = Add<GridLayoutGroup>("Grid", random.inviteFriends.transform);
			for (int i = 0; i < 6; i++) random.inviteFriends.views.Add(View("Friend" + i, random.inviteFriends.grid.transform));
			random.inviteFriends.scroller = Add<ScrollRect>("Scroll", random.inviteFriends.transform);
			random.inviteFriends.scroller.content = Add<RectTransform>("Content", random.inviteFriends.scroller.transform);

			PhotoBoxUI photo = Side<PhotoBoxUI>(lobby, "PhotoSide", new Vector3(0, -90, 0));
			lobby.startPhoto = photo;
			photo.capturer = Add<ScreenCapturer>("Capturer", photo.transform);
			photo.capturer.cameraController = Add<DeviceCameraController>("DeviceCamera", photo.transform);
			photo.photoWidth = 256;

			ShopBoxUI shopSide = Side<ShopBoxUI>(lobby, "ShopSide", new Vector3(0, 180, 0));
			lobby.shop = shopSide;
			ShopController shop = shopSide.shop = Add<ShopController>("Shop", shopSide.transform);
			shop.popupMessage = game.popupMessage;
			ShopListItem itemPrefab = Add<ShopListItem>("ShopItem");
			itemPrefab.gameObject.AddComponent<LayoutElement>().preferredHeight = 150;
			// The LayoutElement is added before MakePrefab, and the variable is replaced by
			// MakePrefab's return, which the tab lists then share.
			itemPrefab = Host.MakePrefab(itemPrefab);
			List<ShopTab> tabs = new List<ShopTab>();
			foreach (string name in new[] { "coffee", "cups", "extras", "decks" })
			{
				ShopTab tab = Add<ShopTab>("Tab_" + name, shop.transform);
				tab.controller = shop;
				tab.list = Add<ShopList>("List", tab.transform);
				tab.list.itemPrefab = itemPrefab;
				// The tab and its list hold the same ScrollRect.
				tab.list.scrollView = tab.scroll = Add<ScrollRect>("Scroll", tab.transform);
				tab.scroll.content = Add<RectTransform>("Content", tab.scroll.transform);
				// The decks tab gets no data file and stays out of shop.tabs, so tabs holds three
				// of the four.
				if (name == "decks") shop.decksTab = tab;
				else { tab.data = Resources.Load<TextAsset>("Shop/" + name); tabs.Add(tab); }
			}
			shop.tabs = tabs.ToArray();

			FavoritesBoxUI favoritesSide = Side<FavoritesBoxUI>(lobby, "FavoritesSide", new Vector3(90, 0, 0));
			lobby.favorites = favoritesSide;
			FavoritesManager favorites = Add<FavoritesManager>("Favorites", favoritesSide.transform);
			favorites.content = Add<RectTransform>("Content", favorites.transform);
			favorites.content.sizeDelta = new Vector2(900, 900);
			favorites.width = 900;
			favorites.textWidth = 800;
			favorites.minItemHeight = 100;
			favorites.moveTime = 0.3f;
			// Three pages of nine items each, 27 items in all, every one linked back to its block.
			favorites.blocks = new FavoritesBlock[3];
			for (int b = 0; b < 3; b++)
			{
				FavoritesBlock block = Add<FavoritesBlock>("Page" + b, favorites.content);
				block.gameObject.AddComponent<VerticalLayoutGroup>();
				block.manager = favorites;
				block.items = new List<FavoritesItem>();
				for (int i = 0; i < 9; i++)
				{
					FavoritesItem item = Add<FavoritesItem>("Item" + i, block.transform);
					item.block = block;
					item.selectionColor = "#E8891C";
					item.likePanel = Add<LikePanel>("Like", item.transform);
					block.items.Add(item);
				}
				favorites.blocks[b] = block;
			}

			SettingsUI settings = Side<SettingsUI>(lobby, "SettingsSide", new Vector3(-90, 0, 0));
			lobby.settings = settings;
			settings.gameController = game;
			settings.soundsToggle = Add<ToggleAnimator>("SoundsToggle", settings.transform);
			settings.notificationsToggle = Add<ToggleAnimator>("NotificationsToggle", settings.transform);
			settings.facebookToggle = Add<ToggleAnimator>("FacebookToggle", settings.transform);

			Add<ButtonClickSound>("PlayButton", lobby.main.transform);
			// Label objects are named "Label_" plus the key, e.g. "Label_lobby_play", with the
			// same key as the text id.
			foreach (string key in new[] { "lobby_play", "lobby_friends" })
				Add<LocalizableText>("Label_" + key, lobby.main.transform).id = key;
		}

		void MakeGameplay()
		{
			Transform root = game.gameplayRoot;
			gameplay = Add<GameplayManager>("Gameplay", root);
			game.gameplay = gameplay;
			gameplay.gameController = game;
			gameplay.currencyPanel = Add<CurrencyPanel>("Currency", root);
			gameplay.sessionTimer = Add<Timer>("Timer", root);
			gameplay.background = Add<BackgroundManager>("Background", root);
			gameplay.background.transitionTime = 0.5f;

			// The pool clones this prefab and looks up Card with GetComponentInChildren, which
			// matches the root-plus-body layout MakeCard builds.
			GameObject cardPrefab = Host.MakePrefab(MakeCard("Card"));
			Add<CardPool>("CardPool", root).cardPrefab = cardPrefab;

			hand = gameplay.hand = Add<Hand>("Hand", root);
			hand.gameplayManager = gameplay;
			hand.radius = 25;
			hand.angleStep = 6;
			hand.rotateSpeed = 90;
			// Starts empty; Commands.Play waits until a card is in it before dragging.
			hand.cards = new List<CardTransform>();
			hand.cardsPosition = Obj("CardsPosition", root).transform;
			hand.cardsPosition.localPosition = new Vector3(0, -3, 0);
			hand.dealOrigin = Obj("DealOrigin", root).transform;
			hand.dealOrigin.localPosition = new Vector3(0, 8, 0);
			hand.draggableHand = Add<DraggableHand>("HandArea", root);
			hand.draggableHand.hand = hand;

			answers = gameplay.answer = Add<AnswersBlock>("Answers", root);
			answers.gameplayManager = gameplay;
			answers.area = Add<DraggableArea>("AnswerSlot", root);
			answers.area.answers = answers;
			// The slot collider is 4 by 5 units centred at (0, 2, 0.5), nearer the camera than the
			// drag plane.
			answers.area.priority = -1;
			Collider(answers.area, new Vector3(0, 2, 0.5f), new Vector3(4, 5, 0.2f));
			hand.answersBlock = answers;

			QuestionBlock question = gameplay.question = Add<QuestionBlock>("Question", root);
			question.gameplayManager = gameplay;
			question.frontCard = MakeCard("QuestionFront").GetComponentInChildren<Card>();
			question.backCard = MakeCard("QuestionBack").GetComponentInChildren<Card>();
			hand.questionsBlock = question;

			WaitingBlock wait = gameplay.waitBlock = Add<WaitingBlock>("Waiting", root);
			wait.blocks = new RectTransform[4];
			wait.captions = new Text[4];
			for (int i = 0; i < 4; i++)
			{
				wait.blocks[i] = Add<RectTransform>("Block" + i, wait.transform);
				wait.captions[i] = Add<Text>("Caption", wait.blocks[i]);
			}
			wait.captionTexts = new[] { "gameplay_wait_answers", "gameplay_wait_judge", "gameplay_wait_1", "gameplay_wait_2", "gameplay_wait_3", "gameplay_wait_4" };
			wait.tips = Add<GameplayTips>("Tips", wait.transform);

			gameplay.playersPanel = Add<PlayersPanel>("Players", root);
			gameplay.playersPanel.playerViews = new PlayerView[5];
			for (int i = 0; i < 5; i++)
			{
				PlayerView view = gameplay.playersPanel.playerViews[i] = View("Player" + i, gameplay.playersPanel.transform);
				view.isInGame = true;
			}
			gameplay.winnerLabel = Add<WinnerLabel>("Winner", root);
			gameplay.rewards = Add<RewardsManager>("Rewards", root);
			gameplay.rewards.cup = Add<FillingCup>("Cup", gameplay.rewards.transform);
			gameplay.rewards.bag = Add<CoffeeBag>("Bag", gameplay.rewards.transform);
			gameplay.rewards.bag.seeds = new[] { Add<RectTransform>("Seed", gameplay.rewards.bag.transform) };
			// A plain object with a label only; Commands.Play calls OnNextRoundPressed on the
			// GameplayManager by reflection instead of pressing it.
			gameplay.nextRoundButton = Obj("NextRound", root);
			Add<LocalizableText>("Label_gameplay_next_round", gameplay.nextRoundButton.transform).id = "gameplay_next_round";

			drag = Add<DragController>("Drag", root);
			drag.mainCamera = gameplayCamera;
			drag.defaultPlane = Add<DraggableObject>("Plane", root);
			// A 200 by 200 collider one unit behind the answer slot, so a ray from the camera that
			// misses the slot still hits a draggable.
			Collider(drag.defaultPlane, new Vector3(0, 0, 1.5f), new Vector3(200, 200, 0.1f));
		}

		static PlayerView View(string name, Transform parent)
		{
			// Every player view gets a status cloud with two Z rects, in both the lobby and the
			// gameplay panel.
			PlayerView view = Add<PlayerView>(name, parent);
			view.statusImage = Add<StatusCloud>("Status", view.transform);
			view.statusImage.zees = new[] { Add<RectTransform>("Z1", view.statusImage.transform), Add<RectTransform>("Z2", view.statusImage.transform) };
			return view;
		}

		/// <summary>A card as the prefab holds it: a root with CardTransform and the Card below.</summary>
		static GameObject MakeCard(string name)
		{
			CardTransform root = Add<CardTransform>(name);
			Card card = Add<Card>("Body", root.transform);
			root.card = card;
			// root.root points at the root's own transform; CardPool parents and activates the
			// card through it, not through the body.
			root.root = root.transform;
			card.transformManager = root;
			// The draggable sits on the body next to Card; Commands.Play checks its isActive
			// before dragging.
			card.draggableCard = card.gameObject.AddComponent<DraggableCard>();
			card.draggableCard.card = card;
			// Passing the body's own local position leaves it in place while adding its 2 by 3
			// collider.
			Collider(card.draggableCard, card.transform.localPosition, new Vector3(2, 3, 0.1f));
			card.likePanel = Add<CardLikePanel>("Like", card.transform);
			return root.gameObject;
		}

		static void Collider(DraggableObject target, Vector3 center, Vector3 size)
		{
			BoxCollider box = target.gameObject.AddComponent<BoxCollider>();
			target.transform.localPosition = center;
			box.size = size;
			// Each draggable gets the "Draggable" tag together with its box collider, which
			// dragCollider then points at.
			target.gameObject.tag = "Draggable";
			target.dragCollider = box;
		}

		void MakeShare()
		{
			ShareController share = Add<ShareController>("Share");
			share.unisharePlugin = share.gameObject.AddComponent<UniShare>();
			// Inactive from the start, so the image maker and its camera under it start inactive
			// too.
			share.shareRoot = Obj("ShareRoot", null, false);
			share.imageMaker = Add<ShareImageCreator>("ImageMaker", share.shareRoot.transform);
			share.imageMaker.shareCamera = share.imageMaker.gameObject.AddComponent<Camera>();
			// A 600 by 1000 target with a 24-bit depth buffer for the share camera.
			share.imageMaker.shareCamera.targetTexture = new RenderTexture(600, 1000, 24);
			// These cards come from MakeCard with no parent, so their roots are top-level, not
			// under the inactive share root.
			share.imageMaker.questionCard = MakeCard("ShareQuestion").GetComponentInChildren<Card>();
			share.imageMaker.answerCard = MakeCard("ShareAnswer").GetComponentInChildren<Card>();
		}
	}
}
