/*
 * Builds the whole game scene from code: a tagged camera, an event system, the persistent app and
 * analytics objects when they are not already present, and then one canvas filled section by
 * section. Build calls the section builders in a fixed order and passes along what later sections
 * need, such as the tiles container and the HeaderUI. Each section creates nodes through the
 * SceneKit helpers, adds the game's components and hands values to their fields, named by string,
 * through Set. Prefab-like elements (grade element, language row, collection page and cell,
 * explosion) go under an inactive Templates node. Node positions are pixel offsets from the
 * parent's centre, and menus and popups start inactive.
 */
using System;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.SceneKit;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The game's scene, built in code (there is no scene file): run by the engine stand-in on each SceneManager load.
    /// World units are screen pixels: the canvas covers 1080x1920 with its centre at (540, 960).
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// Every full-screen layer (background, screen locker, menus root, hints root, share
        /// layers) is sized Width x Height and centred on the canvas, so changing these resizes all
        /// of them together with the scaler's reference resolution.
        /// </summary>
        public const float Width = 1080, Height = 1920;

        /// <summary>
        /// Sections are created in the order called below, so later sections come after earlier
        /// ones among the canvas's children. BuildBottom needs the HeaderUI that BuildHeader
        /// returns, and BuildControllers receives the tiles container from BuildBoard.
        /// </summary>
        public static void Build()
        {
            // The MainCamera tag is what Unity's Camera.main looks up, so code that asks for the
            // main camera finds this one.
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            // Unity UI buttons, toggles and scroll views only get pointer and click events when an
            // EventSystem is in the scene.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // The strings table loads first: its load announces English, which GameApp would save over the kept language.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Localization).TypeHandle);
            // Objects that outlive a scene load (DontDestroyOnLoad) are not made twice.
            if (Object.FindObjectOfType<GameApp>() == null) new GameObject("GameApp").AddComponent<GameApp>();
            if (Object.FindObjectOfType<KochavaController>() == null) BuildKochava();

            // The canvas has no parent, so it is placed by its own centre at (540, 960). Its
            // children placed at (0, 0) therefore sit at the middle of the screen.
            var canvas = Node(null, "Canvas", Width / 2, Height / 2, Width, Height);
            Comp<CanvasScaler>(canvas).referenceResolution = new Vector2(Width, Height);
            // Created inactive, so everything parented here stays hidden and is only referenced by
            // controllers as a prefab to copy.
            var templates = Node(canvas, "Templates", 0, 0, 100, 100, false);

            // The background is the canvas's first child, and BackgroundUI is pointed at the very
            // Image it sits on.
            var background = MakeImage(canvas, "Background", 0, 0, Width, Height);
            Set(background.gameObject.AddComponent<BackgroundUI>(), "_image", background);

            var tilesContainer = BuildBoard(canvas);
            var header = BuildHeader(canvas);
            BuildGradeBar(canvas, templates);
            BuildBottom(canvas, header);
            BuildControllers(canvas, tilesContainer, templates);
            BuildMenus(canvas, templates);
            BuildHints(canvas);
            BuildShare(canvas);
            BuildDebug(canvas);
        }

        /// <summary>
        /// Creates the persistent attribution controller. Both app GUID fields get the same value,
        /// intelligent consent management is turned on, and both change events get fresh instances
        /// before the other analytics controllers are added to the same object.
        /// </summary>
        static void BuildKochava()
        {
            var k = new GameObject("Kochava").AddComponent<KochavaController>();
            k.appGUID_Android = "ko2048guns-example";
            k.appGUID_UnityEditor = "ko2048guns-example";
            k.intelligentConsentManagement = true;
            k.attributionChangeEvent = new KochavaController.AttributionChangeEvent();
            k.consentStatusChangeEvent = new KochavaController.ConsentStatusChangeEvent();
            // The other analytics live on the same persistent object: their listeners are never removed, so one of each for the program.
            k.gameObject.AddComponent<FBController>();
            k.gameObject.AddComponent<FirebaseAnalyticsController>();
        }

        /// <summary>
        /// Sizes the board from GameSettings and returns the tiles container. For example, with
        /// TileSize.x 200 and TilesOffset.x 20, step is 220 and side is 880, so the Game, Board and
        /// FieldImage nodes are all 880x880 at the canvas centre.
        /// </summary>
        static Transform BuildBoard(GameObject canvas)
        {
            var settings = GameSettings.Instance;
            // Only the x components of the offset and tile size are read, and both width and
            // height use the same side, so the board is square.
            float offset = settings.TilesOffset.x;
            float step = settings.TileSize.x + offset;
            float side = step * 4;
            var game = Add<Game>(canvas, "Game", 0, 0, side, side);
            var board = Add<BoardController>(game.gameObject, "Board", 0, 0, side, side);
            var field = MakeImage(board.gameObject, "FieldImage", 0, 0, side, side, raycast: true);
            // FieldImage is the board surface: its raycast target is on so it catches the pointer,
            // and the "Game" tag marks it.
            field.gameObject.tag = "Game";
            // The container's centre is placed at the board's top-left corner, moved in by half an
            // offset. With side 880 and offset 20 it sits at (-430, 430).
            var tiles = Node(board.gameObject, "TilesContainer", -side / 2 + offset / 2, side / 2 - offset / 2, side, side);
            // Game and BoardController get the same container transform. The board's value is set
            // after Wire(board), so this explicit assignment is the last one made.
            Set(game, "_tilesContainer", tiles.transform);
            Wire(board);
            Set(board, "_tilesContainer", tiles.transform);
            return tiles.transform;
        }

        static HeaderUI BuildHeader(GameObject canvas)
        {
            // The header sits at y 800 with height 240, spanning 680 to 920 from the canvas
            // centre, which leaves 40 px below the top edge at 960.
            var header = Add<HeaderUI>(canvas, "Header", 0, 800, Width, 240);
            MakeAnim(header.gameObject);
            // Score and best counters sit at x -200 and 200, and their localized titles sit 60 px
            // above each of them.
            var score = MakeText(header.gameObject, "ScoresText", "0", -200, 0);
            var best = MakeText(header.gameObject, "BageText", "0", 200, 0);
            Localized(MakeText(header.gameObject, "ScoreTitle", "", -200, 60), "title_score");
            Localized(MakeText(header.gameObject, "BestTitle", "", 200, 60), "title_best");
            Wire(header);
            // The hider is configured with the header, the best-score text as its target,
            // HeaderType.Default and _show true.
            var hider = header.gameObject.AddComponent<HeaderTypeHiderUI>();
            Set(hider, "_header", header);
            Set(hider, "_target", best);
            Set(hider, "_type", HeaderType.Default);
            Set(hider, "_show", true);
            return header;
        }

        static void BuildGradeBar(GameObject canvas, GameObject templates)
        {
            // A 1000x140 scroll view at y 620. With 120x120 elements and a spacing of 10, each
            // element takes 130 px of content width.
            var bar = ScrollView(canvas, "GradeBar", 0, 620, 1000, 140, out var viewport, out var content);
            content.spacing = 10;

            // The grade element template lives under Templates with its raycast target off.
            // GunGradeElementUI is wired once its Spine animation child exists.
            var element = Add<Image>(templates, "GradeElement", 0, 0, 120, 120);
            element.raycastTarget = false;
            MakeAnim(element.gameObject);
            Wire(element.gameObject.AddComponent<GunGradeElementUI>());

            // The scroll controller sits on the ScrollRect object itself and gets the template
            // plus the layout, viewport and content from ScrollView.
            var controller = bar.gameObject.AddComponent<GunGradesScrollControllerUI>();
            Set(controller, "_elementPrefab", element.GetComponent<GunGradeElementUI>());
            Set(controller, "_horizontalLayout", content);
            Set(controller, "_viewportTransform", viewport.transform);
            Set(controller, "_contentTransform", content.transform);
        }

        static void BuildBottom(GameObject canvas, HeaderUI header)
        {
            // The bottom bar is at y -760 with height 300, spanning -910 to -610 from the centre.
            var bottom = Add<BottomUI>(canvas, "Bottom", 0, -760, Width, 300);
            MakeAnim(bottom.gameObject);
            var shortLabel = Node(bottom.gameObject, "ShortHeader", 0, 120, 400, 60);
            Set(bottom, "_header", header);
            // The ShortHeader node is the bottom bar's only target, passed as a one-element array.
            Set(bottom, "_targets", new[] { shortLabel });
            Wire(bottom);

            var boosters = Node(bottom.gameObject, "Boosters", 0, 0, Width, 200);
            // The hider on the bottom bar targets the Boosters row and is configured with the
            // Shop, Purchase and GunsCollection menu types and _show false.
            var hider = bottom.gameObject.AddComponent<MenuStackHiderUI>();
            Set(hider, "_target", boosters);
            Set(hider, "_types", new[] { MenuType.Shop, MenuType.Purchase, MenuType.GunsCollection });
            Set(hider, "_show", false);

            // The four boosters are spaced 260 px apart at -390, -130, 130 and 390. Each is 220 px
            // wide, leaving 40 px gaps. Only Upgrade and Hammer pass a GameState, so only they get
            // a mode button.
            Booster(boosters, "Undo", -390, Resource.UndoBooster, ShopType.UndoShop, null);
            Booster(boosters, "Upgrade", -130, Resource.UpgradeBooster, ShopType.UpgrdeShop, GameState.UpgradeBooster);
            Booster(boosters, "Clear", 130, Resource.ClearBooster, ShopType.ClearShop, null);
            Booster(boosters, "Hammer", 390, Resource.HammerBooster, ShopType.HummerShop, GameState.HammerBooster);

            var top = Node(canvas, "TopButtons", 0, 900, Width, 100);
            // The all-menus hider sits on TopButtons but targets its inner Buttons node, with
            // _show false.
            var menus = top.AddComponent<MenuStackHiderAllUI>();
            var topButtons = Node(top, "Buttons", 0, 0, Width, 100);
            Set(menus, "_target", topButtons);
            Set(menus, "_show", false);
            // The lambdas read MenuControllerUI.Instance at click time rather than now, because
            // the MenuController object is only created later, in BuildMenus.
            MakeButton(topButtons, "Settings", () => MenuControllerUI.Instance.OpenSettings(), null, -440, 0, 150, 100);
            MakeButton(topButtons, "Shop", () => MenuControllerUI.Instance.OpenShop(), null, 440, 0, 150, 100);
            MakeButton(topButtons, "Promo", () => MenuControllerUI.Instance.OpenPromocodeInvite(), null, 280, 0, 150, 100);

            // One frame per booster mode, matching the two GameStates passed to the Upgrade and
            // Hammer boosters.
            foreach (var (state, name) in new[] { (GameState.UpgradeBooster, "UpgradeMode"), (GameState.HammerBooster, "HammerMode") })
            {
                var frame = Node(canvas, name + "Frame", 0, 0, 100, 100);
                // The frame's parent is the canvas, so both GameStateHiderUI components land on
                // the canvas object, each with its own target frame and state.
                var stateHider = frame.transform.parent.gameObject.AddComponent<GameStateHiderUI>();
                Set(stateHider, "_target", frame);
                Set(stateHider, "_state", state);
                Set(stateHider, "_show", true);
            }
        }

        /// <summary>
        /// Builds one 220x180 booster button with its Spine animation and a count text in its
        /// lower-right area. It configures BoosterButtonUI with the resource, the shop to open and
        /// the press animation, and adds a BoosterModeButtonUI only when a mode state is given.
        /// </summary>
        static void Booster(GameObject parent, string name, float x, Resource resource, ShopType shop, GameState? mode)
        {
            var button = MakeButton(parent, name, null, null, x, 0, 220, 180);
            var anim = MakeAnim(button.gameObject);
            MakeText(button.gameObject, "TextCount", "0", 60, -60);
            var ui = button.gameObject.AddComponent<BoosterButtonUI>();
            Wire(ui);
            Set(ui, "_button", button);
            Set(ui, "_resource", resource);
            Set(ui, "_shopOpen", shop);
            Set(ui, "_pressAnimName", "press");
            // The click listener is added here rather than through MakeButton, because
            // BoosterButtonUI only exists after the button has been made.
            button.onClick.AddListener(ui.Press);
            if (mode != null)
            {
                var modeUi = button.gameObject.AddComponent<BoosterModeButtonUI>();
                // The mode button shares the button's Spine animation that MakeAnim returned
                // above.
                Set(modeUi, "_animation", anim);
                Set(modeUi, "_gameState", mode.Value);
            }
        }

        static void BuildControllers(GameObject canvas, Transform tilesContainer, GameObject templates)
        {
            // Controllers is a plain root object outside the canvas, holding the input, rating,
            // notification, hint, ads, invite, social and analytics behaviours together.
            var c = new GameObject("Controllers");
            c.AddComponent<KeyInputController>();
            c.AddComponent<TouchInputController>();
            c.AddComponent<RateUsController>();
            c.AddComponent<ActivateNotificationsController>();
            c.AddComponent<GameHintsController>();
            c.AddComponent<AdsCountersResetController>();
            c.AddComponent<NotificationsControllerMB>();
            c.AddComponent<InviteRequestsMB>();
            c.AddComponent<InvitesControllerMB>();
            c.AddComponent<SocialControllerMB>();
            c.AddComponent<FirebaseController>();

            // The explosion template lives under the inactive Templates node with an Animator and
            // EffectAnimationUI, and EffectsController receives it as the effect to copy.
            var explosion = Node(templates, "Explosion", 0, 0, 240, 240);
            explosion.AddComponent<Animator>();
            explosion.AddComponent<EffectAnimationUI>();
            Set(c.AddComponent<EffectsController>(), "_explosion", explosion);

            // The full-screen locker image catches the pointer over the whole canvas. It is built
            // after the board, header, grade bar and bottom, so it follows them among the canvas's
            // children.
            var locker = MakeImage(canvas, "ScreenLocker", 0, 0, Width, Height, raycast: true);
            Set(c.AddComponent<ScreenLockerController>(), "_lockerElements", new[] { locker.gameObject });

            var tutor = Add<UpgradeBoosterTutorialController>(canvas, "UpgradeTutorial", 0, 0, 100, 100);
            // MakeAnim names the tutorial's Spine child "HandGraphic", and the tutorial controller
            // holds it as its hand graphic.
            Set(tutor, "_handGraphic", MakeAnim(tutor.gameObject, "HandGraphic"));
        }

        // ---------------------------------------------------------------- menus

        static GameObject Menu<T>(GameObject root, string name, out T menu) where T : BaseMenuUI
        {
            // Every menu is a 1000x1400 node centred on the Menus root that starts inactive, with
            // its own Spine animation assigned to _animation.
            menu = Add<T>(root, name, 0, 0, 1000, 1400, active: false);
            menu.gameObject.AddComponent<Image>().raycastTarget = true;   // the menu's background catches the pointer over its area
            Set(menu, "_animation", MakeAnim(menu.gameObject));
            return menu.gameObject;
        }

        static Button Close(GameObject menu, float x = 420, float y = 620)
        {
            // Defaults put the button in the menu's top-right corner. With a 1000x1400 menu, x 420
            // spans 370 to 470 inside the right edge at 500, and y 620 spans 570 to 670 inside the
            // top at 700. The lambda reads MenuManagerUI.Instance when clicked.
            return MakeButton(menu, "Close", () => MenuManagerUI.Instance.PopMenu(), null, x, y, 100, 100);
        }

        static void BuildMenus(GameObject canvas, GameObject templates)
        {
            var root = Node(canvas, "Menus", 0, 0, Width, Height);
            var manager = root.AddComponent<MenuManagerUI>();
            // Menus are added to this list in build order, and that order becomes the manager's
            // _menuArray.
            var menus = new System.Collections.Generic.List<BaseMenuUI>();

            // Terms
            var terms = Menu<TermsUI>(root, "Terms", out var termsUi);
            Localized(MakeText(terms, "Title", "", 0, 400), "title_terms");
            Localized(MakeText(terms, "Text", "", 0, 200), "text_terms");
            // Terms buttons call the TermsUI methods directly. Their labels are the localization
            // keys passed to MakeButton.
            MakeButton(terms, "Link", termsUi.LinkPressed, "button_link", 0, 0);
            MakeButton(terms, "Yes", termsUi.YesPressed, "button_yes", 0, -200);
            menus.Add(termsUi);

            // Tutorial
            var tutorial = Menu<TutorialUI>(root, "Tutorial", out var tutorialUi);
            MakeAnim(tutorial, "TutorGraphic");
            // An empty node 500 px below the tutorial menu's centre, named as a hint anchor.
            Node(tutorial, "AnchorHint", 0, -500);
            Wire(tutorialUi);
            menus.Add(tutorialUi);

            // Settings
            var settings = Menu<SettingsUI>(root, "Settings", out var settingsUi);
            Localized(MakeText(settings, "Title", "", 0, 600), "title_settings");
            // Each settings toggle button carries a named Spine child and a state text 60 px below
            // it. Language and GradeStyles carry only the state text.
            var sound = MakeButton(settings, "SoundToggle", settingsUi.SoundTogglePressed, "title_sound", -200, 400);
            MakeAnim(sound.gameObject, "ToggleAnimSound");
            MakeText(sound.gameObject, "ToggleStateSound", "", 0, -60);
            var music = MakeButton(settings, "MusicToggle", settingsUi.MusicTogglePressed, "title_music", 200, 400);
            MakeAnim(music.gameObject, "ToggleAnimMusic");
            MakeText(music.gameObject, "ToggleStateMusic", "", 0, -60);
            var language = MakeButton(settings, "Language", settingsUi.LanguagePressed, "title_language", -200, 200);
            MakeText(language.gameObject, "StateLanguage", "", 0, -60);
            var grades = MakeButton(settings, "GradeStyles", settingsUi.GradeStylesPressed, "title_grade_style", 200, 200);
            MakeText(grades.gameObject, "StateGradeStyles", "", 0, -60);
            MakeButton(settings, "NewGame", settingsUi.NewGamePressed, "button_new_game", -200, 0);
            MakeButton(settings, "Tutor", settingsUi.TutorPressed, "button_tutorial", 200, 0);
            MakeButton(settings, "Like", settingsUi.LikePressed, "button_like", -200, -200);
            MakeButton(settings, "Star", settingsUi.StarPressed, "button_collection", 200, -200);
            Close(settings);
            Wire(settingsUi);
            menus.Add(settingsUi);

            // Language
            var lang = Menu<LanguagesUI>(root, "Language", out var langUi);
            Localized(MakeText(lang, "Title", "", 0, 600), "title_languages");
            var list = Node(lang, "List", 0, 0, 800, 800);
            // The list gets a ToggleGroup for the language rows built from the template, and an
            // AlphaGraphicChildsUI handed to the menu as _listAlpha.
            list.AddComponent<ToggleGroup>();
            var listAlpha = list.AddComponent<AlphaGraphicChildsUI>();
            // The language row template has a Toggle, a Label text and a wired LanguageElementUI,
            // and LanguagesUI gets that component as its _prefab.
            var element = Node(templates, "LanguageElement", 0, 0, 600, 100);
            element.AddComponent<Toggle>();
            MakeText(element, "Label");
            Wire(element.AddComponent<LanguageElementUI>());
            Set(langUi, "_prefab", element.GetComponent<LanguageElementUI>());
            Set(langUi, "_list", list.transform);
            Set(langUi, "_listAlpha", listAlpha);
            Close(lang);
            menus.Add(langUi);

            // New game
            var newGame = Menu<NewGameMenuUI>(root, "NewGame", out var newGameUi);
            Localized(MakeText(newGame, "Title", "", 0, 600), "title_new_game");
            // The level slots and arrows sit on an inner Menu page, and LevelSlot finds
            // NewGameMenuUI on this page's parent, so the page must stay a direct child of the
            // menu object.
            var page = Node(newGame, "Menu", 0, 0, 1000, 1200);
            LevelSlot(page, "First", -230, newGameUi.FirstLevelPressed);
            LevelSlot(page, "Second", 230, newGameUi.SecondLevelPressed);
            MakeButton(page, "Left", newGameUi.PressLeft, null, -450, 0, 100, 100);
            MakeButton(page, "Right", newGameUi.PressRight, null, 450, 0, 100, 100);
            MakeAnim(page, "TapGraphic");
            // The close button is built on the page so the menu can refer to it as _buttonClose.
            Set(newGameUi, "_buttonClose", Close(page));
            // The watch-ads confirmation starts hidden inside the menu, holding its text, tile
            // animation and yes/no buttons.
            var pop = Node(newGame, "Pop", 0, 0, 800, 600, active: false);
            var popText = MakeText(pop, "PopText", "", 0, 150);
            var tileGraphic = MakeAnim(pop, "TileGraphic");
            MakeButton(pop, "PopupYes", newGameUi.PopupYesPressed, "button_yes", -150, -150);
            MakeButton(pop, "PopupNo", newGameUi.PopupNoPressed, "button_no", 150, -150);
            Wire(newGameUi);
            // Resources.Load returns null when no sprite exists at the given path, so the menu
            // then gets null sprites.
            Set(newGameUi, "_spritePlay", Resources.Load<Sprite>("UI/button_play"));
            Set(newGameUi, "_spriteRestart", Resources.Load<Sprite>("UI/button_restart"));
            // WatchAdsPopup is a plain object created with new rather than a component. Its fields
            // are filled here and the whole object is stored in the menu's _popup.
            var popup = new NewGameMenuUI.WatchAdsPopup();
            Set(popup, "_menu", newGameUi);
            Set(popup, "_tileGraphic", tileGraphic);
            Set(popup, "_text", popText);
            Set(popup, "_pop", pop);
            Set(newGameUi, "_popup", popup);
            menus.Add(newGameUi);

            // Shop
            var shop = Menu<ShopMenuUI>(root, "Shop", out var shopUi);
            Localized(MakeText(shop, "Title", "", 0, 600), "title_shop");
            // A typed ItemUI array of length 4 is built through Array.CreateInstance because
            // ShopItem returns object, and SetValue fills it element by element.
            var items = Array.CreateInstance(typeof(ShopMenuUI.ItemUI), 4);
            // Items are numbered 1 to 4 for names and positions but stored at indices 0 to 3.
            for (int i = 1; i <= 4; i++) items.SetValue(ShopItem(shop, i), i - 1);
            Set(shopUi, "_items", items);
            Set(shopUi, "_restoreButton", MakeButton(shop, "Restore", shopUi.RestorePurchases, "button_restore", -250, -600));
            Set(shopUi, "_offerButton", MakeButton(shop, "Offer", null, "button_offer", 250, -600));
            Set(shopUi, "_saleTxt", MakeText(shop, "Sale", "", 300, 450));
            MakeButton(shop, "Left", shopUi.PressLeft, null, -450, 0, 100, 100);
            MakeButton(shop, "Right", shopUi.PressRight, null, 450, 0, 100, 100);
            Close(shop);
            menus.Add(shopUi);

            // Purchased
            var purchased = Menu<PurchasedUI>(root, "Purchase", out var purchasedUi);
            Localized(MakeText(purchased, "Title", "", 0, 400), "title_purchased");
            MakeText(purchased, "TextCount", "", 0, 100);
            MakeText(purchased, "TextDescription", "", 0, -100);
            Wire(purchasedUi);
            menus.Add(purchasedUi);

            // Game over
            var gameOver = Menu<GameOverUI>(root, "GameOver", out var gameOverUi);
            Localized(MakeText(gameOver, "Title", "", 0, 500), "title_game_over");
            Localized(MakeText(gameOver, "ScoreTitle", "", -200, 300), "title_total_score");
            MakeText(gameOver, "TotalScore", "", 200, 300);
            Localized(MakeText(gameOver, "TimeTitle", "", -200, 200), "title_time");
            MakeText(gameOver, "Timer", "", 200, 200);
            var gun = MakeImage(gameOver, "GunGrade", 0, 0, 300, 300);
            gun.gameObject.AddComponent<GunGradeUI>();
            MakeButton(gameOver, "Share", gameOverUi.SharePressed, "button_share", -200, -400);
            MakeButton(gameOver, "Restart", gameOverUi.RestartPressed, "button_restart", 200, -400);
            Wire(gameOverUi);
            Set(gun.GetComponent<GunGradeUI>(), "_image", gun);
            menus.Add(gameOverUi);

            // Game complete
            var complete = Menu<GameCompleteUI>(root, "GameComplete", out var completeUi);
            Localized(MakeText(complete, "Title", "", 0, 500), "title_game_complete");
            Localized(MakeText(complete, "Text", "", 0, 400), "text_game_complete");
            Localized(MakeText(complete, "TotalScoreLabel", "", -200, 300), "title_total_score");
            MakeText(complete, "TotalScore", "", 200, 300);
            Localized(MakeText(complete, "TimeTitle", "", -200, 200), "title_time");
            MakeText(complete, "Timer", "", 200, 200);
            MakeButton(complete, "NextLevel", completeUi.NextLevelPressed, "button_next_level", 0, -400);
            Wire(completeUi);
            menus.Add(completeUi);

            // Quit, Rate, Notifications, Game hint: title, text and their buttons
            var quit = Menu<QuitUI>(root, "Quit", out var quitUi);
            // TitleAndText gives these menus a title at y 500 and a text at y 300, with their
            // buttons at y -300.
            TitleAndText(quit, "title_quit", "text_quit");
            MakeButton(quit, "Yes", quitUi.YesPressed, "button_yes", -200, -300);
            MakeButton(quit, "No", quitUi.NoPressed, "button_no", 200, -300);
            menus.Add(quitUi);

            var rate = Menu<RateUI>(root, "Rate", out var rateUi);
            TitleAndText(rate, "title_rate", "text_rate");
            MakeButton(rate, "Yes", rateUi.YesPressed, "button_rate", -200, -300);
            MakeButton(rate, "Later", rateUi.LaterPressed, "button_later", 200, -300);
            // Rate builds its close button at Close's default corner, but it calls
            // RateUI.ClosePressed instead of popping the menu.
            MakeButton(rate, "Close", rateUi.ClosePressed, null, 420, 620, 100, 100);
            menus.Add(rateUi);

            var notify = Menu<NotificationsUI>(root, "Notifications", out var notifyUi);
            TitleAndText(notify, "title_notifications", "text_notifications");
            MakeButton(notify, "Allow", notifyUi.AllowPressed, "button_allow", -200, -300);
            MakeButton(notify, "Later", notifyUi.LaterPressed, "button_later", 200, -300);
            menus.Add(notifyUi);

            var hint = Menu<GameHint>(root, "GameHint", out var hintUi);
            TitleAndText(hint, "title_game_hint", "text_game_hint");
            MakeButton(hint, "Close", hintUi.ClosePressed, "button_close", 0, -300);
            menus.Add(hintUi);

            // Promo codes
            var activation = Menu<PromoCodeActivationUI>(root, "PromoCodeActivation", out var activationUi);
            Localized(MakeText(activation, "Title", "", 0, 500), "title_promocode");
            // The entry container and the success container overlap at the same place. The success
            // one starts inactive and holds the reward views.
            var activate = Node(activation, "ActivateContainer", 0, 0, 900, 800);
            Localized(MakeText(activate, "TextDescription", "", 0, 200), "text_promocode_enter");
            Add<InputField>(activate, "Code", 0, 0, 600, 100);
            MakeButton(activate, "Submit", activationUi.SubmitPressed, "button_submit", 0, -200);
            var success = Node(activation, "SuccessContainer", 0, 0, 900, 800, active: false);
            Localized(MakeText(success, "Text", "", 0, 200), "text_promocode_success");
            RewardViews(success);
            Close(activation);
            Wire(activationUi);
            menus.Add(activationUi);

            var invite = Menu<PromoCodeInviteUI>(root, "PromoCodeInvite", out var inviteUi);
            TitleAndText(invite, "title_promocode", "text_promocode_invite");
            MakeText(invite, "TextCode", "", 0, 0);
            RewardViews(invite);
            MakeButton(invite, "Share", inviteUi.ButtonPressed, "button_share", 0, -400);
            Close(invite);
            Wire(inviteUi);
            menus.Add(inviteUi);

            var reward = Menu<PromoCodeRewardUI>(root, "PromoCodeReward", out var rewardUi);
            TitleAndText(reward, "title_promocode_reward", "text_promocode_reward");
            RewardViews(reward);
            Close(reward);
            menus.Add(rewardUi);

            // Guns collection
            var guns = Menu<GunsCollectionUI>(root, "GunsCollection", out var gunsUi);
            // The collection title and page texts get no localization key here.
            MakeText(guns, "Title", "", 0, 600);
            MakeText(guns, "Pages", "", 0, -600);
            var scroll = ScrollView(guns, "Scroll", 0, 0, 900, 900, out var viewport, out var content);
            // Pages are anchored by their left edge (as the scroll controller measures them); cells sit at the page's centre.
            var pageTemplate = Add<PageGunsCollectionUI>(templates, "CollectionPage", 0, 0, 900, 900);
            ((RectTransform)pageTemplate.transform).pivot = new Vector2(0, 0.5f);
            // The cell's x 450 is half of the 900 px page width, which with the page's left pivot
            // puts the cell at the page's centre.
            var cell = Node(templates, "CollectionElement", 450, 0, 280, 280);
            MakeImage(cell, "Image", 0, 20, 240, 200);
            MakeText(cell, "Text", "", 0, -110);
            var collection = scroll.gameObject.AddComponent<GunCollectionScrollControllerUI>();
            // Wire returns the component it was given, so the wired GunCollectionElementUI goes
            // straight into the controller's element prefab field.
            Set(collection, "_elementPrefab", Wire(cell.AddComponent<GunCollectionElementUI>()));
            Set(collection, "_pagePrefab", pageTemplate);
            Set(collection, "_viewportTransform", viewport.transform);
            Set(collection, "_horizontalLayout", content);
            MakeButton(guns, "Left", gunsUi.PressLeft, null, -450, -600, 100, 100);
            MakeButton(guns, "Right", gunsUi.PressRight, null, 450, -600, 100, 100);
            Close(guns);
            Set(gunsUi, "_scrollController", collection);
            Wire(gunsUi);
            menus.Add(gunsUi);

            // The manager is given all menus at once, after every menu has been built.
            Set(manager, "_menuArray", menus.ToArray());

            var controller = Add<MenuControllerUI>(canvas, "MenuController", 0, 0, 100, 100);
            // The weapon-unlocked splash starts inactive on the canvas, with an animation, a gun
            // image and a localized text. MenuControllerUI holds it as _splash.
            var splash = Add<WeaponUnlockedSplashUI>(canvas, "WeaponSplash", 0, 0, 800, 800, active: false);
            MakeAnim(splash.gameObject);
            MakeImage(splash.gameObject, "GunImage", 0, 0, 400, 400);
            Localized(MakeText(splash.gameObject, "Text", "", 0, -300), "text_weapon_unlocked");
            Wire(splash);
            Set(controller, "_splash", splash);
        }

        /// <summary>
        /// A horizontal scroll view: its content is anchored to the viewport's left edge (through an "Anchor" node, the
        /// stand-in's anchors being the parent's centre), so the content's anchoredPosition.x is 0 when scrolled to the start.
        /// </summary>
        static ScrollRect ScrollView(GameObject parent, string name, float x, float y, float w, float h, out GameObject viewport, out HorizontalLayoutGroup content)
        {
            // The viewport has the scroll view's full size. With w 1000 the Anchor node sits at x
            // -500, the viewport's left edge, and has zero width.
            var scroll = Add<ScrollRect>(parent, name, x, y, w, h);
            viewport = Node(scroll.gameObject, "Viewport", 0, 0, w, h);
            var anchor = Node(viewport, "Anchor", -w / 2, 0, 0, h);
            content = Add<HorizontalLayoutGroup>(anchor, "Content", 0, 0, w, h);
            ((RectTransform)content.transform).pivot = new Vector2(0, 0.5f);
            scroll.viewport = viewport.transform as RectTransform;
            scroll.content = content.transform as RectTransform;
            return scroll;
        }

        /// <summary>
        /// Builds one 420x800 level button with images, texts, a lock animation and a hint anchor,
        /// all suffixed with which ("First" or "Second"). It stores the button in the menu's field
        /// "_button" + which, so which must match those field names.
        /// </summary>
        static void LevelSlot(GameObject page, string which, float x, Action press)
        {
            var button = MakeButton(page, which + "Level", press, null, x, 0, 420, 800);
            MakeImage(button.gameObject, "Image" + which, 0, 150, 380, 380);
            MakeText(button.gameObject, "Text" + which, "", 0, -100);
            MakeImage(button.gameObject, "ImageLevel" + which, 0, -300, 120, 120);
            MakeText(button.gameObject, "TextLevel" + which, "", 0, -300);
            MakeAnim(button.gameObject, "Lock" + which + "Graphic");
            Node(button.gameObject, "Anchor" + which + "Hint", 0, 300);
            // The menu is taken from the page's parent, so the page passed in must be a direct
            // child of the NewGameMenuUI object.
            var menu = page.transform.parent.GetComponent<NewGameMenuUI>();
            Set(menu, "_button" + which, button);
        }

        /// <summary>
        /// Builds one 190x600 shop slot with the item button, description, price and timer texts,
        /// and a skip button driven by ButtonSpineUI. It returns a filled ItemUI as object.
        /// </summary>
        static object ShopItem(GameObject shop, int index)
        {
            // Slot x is -300 + (index - 1) * 200, giving -300, -100, 100 and 300 for items 1 to 4.
            // At 190 px wide each, that leaves 10 px between slots.
            var slot = Node(shop, "Slot" + index, -300 + (index - 1) * 200, 0, 190, 600);
            var item = new ShopMenuUI.ItemUI();
            var button = MakeButton(slot, "Item" + index, null, null, 0, 100, 190, 400);
            Set(item, "_button", button);
            Set(item, "_description", MakeText(button.gameObject, "Description", "", 0, 100));
            var price = MakeText(button.gameObject, "Price", "", 0, -100);
            Set(item, "_price", index == 1 ? Localized(price, "button_free") : price); // slot 1 is the free (video) item
            Set(item, "_timer", MakeText(button.gameObject, "Timer", "", 0, -150));
            // The skip button sits under the item button at y -220. Its ButtonSpineUI plays
            // "click" on its own Spine child and shows the given Text.
            var skip = MakeButton(slot, "Skip" + index, null, null, 0, -220, 190, 100);
            var spine = skip.gameObject.AddComponent<ButtonSpineUI>();
            Set(spine, "_skeletonGraphic", MakeAnim(skip.gameObject));
            Set(spine, "_text", MakeText(skip.gameObject, "Text"));
            Set(spine, "_clickAnimation", "click");
            Set(item, "_skipTimeButton", spine);
            // The press animation names run "Shop_item1" to "Shop_item4", one for each slot index.
            Set(item, "_pressAnimName", "Shop_item" + index);
            return item;
        }

        static void TitleAndText(GameObject menu, string title, string text)
        {
            Localized(MakeText(menu, "Title", "", 0, 500), title);
            Localized(MakeText(menu, "Text", "", 0, 300), text);
        }

        /// <summary>
        /// Adds one ResourceRewardViewUI for each of the four boosters, named "Reward" plus the
        /// enum name. Their x is -300 + i * 200, giving -300, -100, 100 and 300, all at y -150.
        /// </summary>
        static void RewardViews(GameObject parent)
        {
            var resources = new[] { Resource.UndoBooster, Resource.UpgradeBooster, Resource.ClearBooster, Resource.HammerBooster };
            for (int i = 0; i < resources.Length; i++)
            {
                var view = Add<ResourceRewardViewUI>(parent, "Reward" + resources[i], -300 + i * 200, -150, 180, 100);
                Set(view, "_resource", resources[i]);
                Set(view, "_text", MakeText(view.gameObject, "Text"));
            }
        }

        // ---------------------------------------------------------------- hints

        static void BuildHints(GameObject canvas)
        {
            var root = Node(canvas, "Hints", 0, 0, Width, Height);
            var manager = root.AddComponent<HintsManagerUI>();
            // The hints locker covers the whole canvas and catches the pointer, but it starts
            // inactive and is handed to HintsManagerUI to switch on and off.
            var locker = MakeImage(root, "Locker", 0, 0, Width, Height, raycast: true);
            locker.gameObject.SetActive(false);

            var bubble = Add<BubbleHintUI>(root, "BubbleHint", 0, 0, 800, 500, active: false);
            MakeAnim(bubble.gameObject);
            MakeText(bubble.gameObject, "TextTitle", "", 0, 180);
            // The bubble has two content sets at the same place. The action set starts visible and
            // the yes/no set starts inactive.
            var action = Node(bubble.gameObject, "ActionContainer", 0, 0, 800, 300);
            MakeText(action, "TextMainAction", "", 0, 50);
            MakeText(action, "TextButton", "", 0, -100);
            var yesNo = Node(bubble.gameObject, "YesNoContainer", 0, 0, 800, 300, active: false);
            MakeText(yesNo, "TextMainYesNo", "", 0, 50);
            // The Yes and No buttons have no label key. Their texts are separate children named
            // TextButtonYes and TextButtonNo.
            MakeText(MakeButton(yesNo, "Yes", bubble.YesPressed, null, -200, -100).gameObject, "TextButtonYes");
            MakeText(MakeButton(yesNo, "No", bubble.NoPressed, null, 200, -100).gameObject, "TextButtonNo");
            Wire(bubble);
            HintSounds(bubble);

            var one = Add<OneButtonHintUI>(root, "OneButtonHint", 0, -500, 800, 400, active: false);
            MakeAnim(one.gameObject);
            MakeText(one.gameObject, "TextMain", "", 0, 80);
            Set(one, "_button", MakeButton(one.gameObject, "OK", one.ButtonPressed, "button_ok", 0, -120));
            Wire(one);
            HintSounds(one);

            // The manager gets both hint kinds in this order, bubble first, together with the
            // locker.
            Set(manager, "_hintsArray", new HintBaseUI[] { bubble, one });
            Set(manager, "_locker", locker.gameObject);
        }

        /// <summary>
        /// Every hint built here uses the Popup sound id on open and the ButtonClick id on close.
        /// </summary>
        static void HintSounds(HintBaseUI hint)
        {
            var s = hint.gameObject.AddComponent<HintSounds>();
            Set(s, "_openId", SoundId.Popup);
            Set(s, "_closeId", SoundId.ButtonClick);
        }

        // ---------------------------------------------------------------- share and debug

        static void BuildShare(GameObject canvas)
        {
            // The results-share layer is full screen. Its container, score frame and dedicated
            // camera all start inactive, and the camera is assigned after Wire(share).
            var share = Add<GameResultsShareUI>(canvas, "ShareResults", 0, 0, Width, Height);
            Node(share.gameObject, "Container", 0, 0, Width, Height, active: false);
            var frame = Node(share.gameObject, "Frame", 0, 0, 800, 800, active: false);
            MakeText(frame, "TotalScore", "", 0, 300);
            MakeText(frame, "Timer", "", 0, 200);
            var gun = MakeImage(frame, "GunGrade", 0, -100, 300, 300);
            // The share frame's GunGradeUI is pointed at the Image it was added to, just as the
            // game-over menu's is.
            Set(gun.gameObject.AddComponent<GunGradeUI>(), "_image", gun);
            var cam = Add<Camera>(share.gameObject, "ShareCamera", 0, 0, 100, 100, active: false);
            Wire(share);
            Set(share, "_camera", cam);

            // ShareScreenController gets a white full-screen image faded through AlphaGraphicUI, a
            // black full-screen object and an 800x800 RawImage, all starting inactive.
            var screen = Add<ShareScreenController>(canvas, "ShareScreen", 0, 0, Width, Height);
            var white = MakeImage(screen.gameObject, "WhiteScreen", 0, 0, Width, Height);
            Set(white.gameObject.AddComponent<AlphaGraphicUI>(), "_graphic", white);
            white.gameObject.SetActive(false);
            var black = MakeImage(screen.gameObject, "BlackScreen", 0, 0, Width, Height).gameObject;
            black.SetActive(false);
            var raw = Add<RawImage>(screen.gameObject, "Image", 0, 0, 800, 800, active: false);
            // With raycastTarget off, the raw image does not take pointer events.
            raw.raycastTarget = false;
            Set(screen, "_whiteScreen", white.GetComponent<AlphaGraphicUI>());
            Set(screen, "_blackScreen", black);
            Set(screen, "_image", raw);
        }

        static void BuildDebug(GameObject canvas)
        {
            // The debug strip sits at y -920 with height 80, along the bottom edge of the canvas.
            var debug = Add<GameDebug>(canvas, "GameDebug", 0, -920, Width, 80);
            var actions = new (string name, Action act, string label)[]
            {
                ("GameWin", debug.GameWin, "Win"), ("GameLose", debug.GameLose, "Lose"), ("ClearData", debug.ClearData, "Clear data"),
                ("ToggleTimeScale", debug.ToggleTimeScale, "SLOW OFF"), ("ToggleFrameRate", debug.ToggleFrameRate, ""),
                ("DisableAds", debug.DisableAds, ""), ("PromoCodeEnter", debug.PromoCodeEnter, "Promo code"),
            };
            var labels = new Text[actions.Length];
            for (int i = 0; i < actions.Length; i++)
            {
                // Buttons are 150 wide at x = -480 + i * 160, so the seven actions sit at -480,
                // -320, ..., 480 with 10 px gaps.
                var b = MakeButton(debug.gameObject, actions[i].name, actions[i].act, null, -480 + i * 160, 0, 150, 70);
                labels[i] = MakeText(b.gameObject, "Label", actions[i].label);
            }
            // These indices rely on the order of the actions array above: 3 is ToggleTimeScale, 4
            // is ToggleFrameRate and 5 is DisableAds. Reordering the array changes which labels
            // GameDebug updates.
            debug._textTimeScale = labels[3];
            debug._textFrameRate = labels[4];
            debug._textDisableAds = labels[5];
            debug._textAds = MakeText(debug.gameObject, "Ads", "", 0, 60);
        }
    }
}
