/*
 * Registers the game's scenes with the engine and builds each scene's objects whenever it loads.
 * Register sets gravity and adds Splash, Main, and one scene per entry of Helper.GetLevelInfo,
 * keyed by build index. Splash builds the controller object. MainMenu builds the menu, the world
 * settings, the level window and the all-time canvas. Level builds the camera, the player and the
 * level canvas with its HUD and windows, then Layout places the level's blocks and items. Each
 * builder calls Prefabs first so templates land under its own holder. It assigns hand-made
 * references before calling Fill, because Fill keeps what is set and creates only the rest.
 */
using System.Collections.Generic;
using DoozyUI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static AlmostThere.Example.SceneKit;

namespace AlmostThere.Example
{
    /// <summary>The game's scenes as its scene files held them, plainly: 0 Splash, 1 Main, then one scene per level.</summary>
    public static class Scenes
    {
        /// <summary>
        /// Maps a build index to an array whose element 0 is the world number and element 1 is the
        /// level number. Register sets it, and Splash and Level read it.
        /// </summary>
        public static Dictionary<int, int[]> Levels;

        /// <summary>Project settings and the build's scene list.</summary>
        public static void Register()
        {
            Physics2D.gravity = new Vector2(0, -90f);
            UnityEngine.StandIn.Engine.RegisterScene("Splash", Splash);
            UnityEngine.StandIn.Engine.RegisterScene("Main", MainMenu);
            Levels = Helper.GetLevelInfo();
            foreach (var buildIndex in Levels.Keys)
            {
                int index = buildIndex;
                // The lambda captures a per-iteration copy, so each scene rebuilds its own level.
                // An entry {1, 3} is registered as "Level 1-3".
                UnityEngine.StandIn.Engine.RegisterScene("Level " + Levels[index][0] + "-" + Levels[index][1], () => Level(index));
            }
        }

        static void Splash()
        {
            var root = Obj("GameController");
            // The holder comes first so that Fill(gc) places GameController's prefab fields under
            // it.
            Prefabs(root.transform);
            var gc = root.AddComponent<GameController>();
            root.AddComponent<Helper>();
            var sc = root.AddComponent<SceneController>();
            root.AddComponent<AdsController>();
            root.AddComponent<RecordingController>();
            // Of the components on this root, only GameController has its fields filled here.
            Fill(gc);
            sc.screenshotList = new List<Sprite>();
            // One placeholder sprite is added per entry of Levels, with names starting at
            // "screenshot 2".
            for (int i = 0; i < Levels.Count; i++) sc.screenshotList.Add(new Sprite { name = "screenshot " + (i + 2) });
            Make<SplashScreen>("SplashScreen");
        }

        static void MainMenu()
        {
            Make<EventSystem>("EventSystem");
            var menuObj = Obj("Menu");
            Prefabs(menuObj.transform);
            var menu = menuObj.AddComponent<MenuController>();
            // These are set before Fill(menu) so they are kept, placed under homeUI, instead of
            // being created as children of the menu object.
            menu.homeUI = Rect("homeUI", menuObj.transform);
            menu.btnPlay = Make<Button>("btnPlay", menu.homeUI);
            menu.btnLevel4 = Make<Button>("btnLevel4", menu.homeUI);
            menu.worlds = new List<WorldSetting>();
            int[] unlocksAt = { 0, 15, 8 };
            // Each world's array holds (tillLevel, cost) pairs. World 1's {5,0,10,1,15,2,21,3}
            // becomes four LevelCost entries: up to 5 costs 0, up to 10 costs 1, up to 15 costs 2,
            // up to 21 costs 3.
            int[][] blocks = { new[] { 5, 0, 10, 1, 15, 2, 21, 3 }, new[] { 5, 2, 10, 3 }, new[] { 5, 3, 10, 4 } };
            for (int w = 1; w <= 3; w++)
            {
                var ws = Make<WorldSetting>("world" + w, menuObj.transform);
                ws.worldNo = w;
                ws.unlocksAt = unlocksAt[w - 1];
                var b = blocks[w - 1];
                ws.cost = new WorldSetting.LevelCost[b.Length / 2];
                for (int i = 0; i < ws.cost.Length; i++) ws.cost[i] = new WorldSetting.LevelCost { tillLevel = b[2 * i], cost = b[2 * i + 1] };
                ws.btnShow = Make<Button>("btnShow", ws.transform);
                ws.worldCanvas = Make<Canvas>("worldCanvas", ws.transform);
                // A disabled canvas hides everything in it from Commands.Visible. btnShow stays
                // outside it, so it remains tappable.
                ws.worldCanvas.enabled = false;
                Fill(ws);
                // Fill created these as children of the world object. Moving them into worldCanvas
                // hides them with it.
                foreach (var f in new Component[] { ws.btnUnlock, ws.scrollRect, ws.unlockButtonHolder, ws.levelsHolder, ws.txtUnlock, ws.txtUnlockButton, ws.txtWorldNo })
                    f.transform.SetParent(ws.worldCanvas.transform, false);
                menu.worlds.Add(ws);
            }
            var lw = Make<LevelWindow>("levelWindow", menuObj.transform);
            // These UIElements are set by hand so that Fill keeps them. Each inner part is a
            // filled LevelWindowInner sharing an object with its UIElement.
            lw.myOwnUI = lw.gameObject.AddComponent<UIElement>();
            lw.uiFirst = Make<UIElement>("uiFirst", lw.transform);
            lw.uiFirstInner = Set(lw.uiFirst.gameObject.AddComponent<LevelWindowInner>(), Fill);
            lw.uiSecond = Make<UIElement>("uiSecond", lw.transform);
            lw.uiSecondInner = Set(lw.uiSecond.gameObject.AddComponent<LevelWindowInner>(), Fill);
            Fill(lw);
            menu.levelWindow = lw;
            // Assigned before Fill(menu), so the menu points at this template and no empty child
            // is created for the field.
            menu.allTimeCanvas = AllTimeCanvasPrefab();
            Fill(menu);
            menu.btnDailyCircuit.gameObject.SetActive(false); // debug buttons, off as in a release build
            menu.btnLeaderboardCircuit.gameObject.SetActive(false);
            menu.homeUI.gameObject.AddComponent<ResizeForIphoneX>();
            var console = menu.consoleWindow;
            // The command text is moved under the input field and made its text component, so
            // typed commands are displayed in the field.
            console.txtCommand.transform.SetParent(console.txtInputCommand.transform, false);
            console.txtInputCommand.textComponent = console.txtCommand;

            var freeStars = Build<FreeStars>("freeStars", menuObj.transform);
            // The Localize component's callback is wired by method name as a persistent listener
            // on the window.
            Localized(freeStars.txtNext, "Next Star Time", freeStars, "OnModifyLocalization");
            var discount = Build<DiscountOffer>("discountOffer", menuObj.transform);
            Localized(discount.txtOfferEndsIn, "Shop Offer", discount, "OnModifyLocalization");
            // A null parent makes the FPS counter a root object.
            FpsCounter(null);
        }

        static void FpsCounter(Transform parent)
        {
            var fps = Build<FPS>("fps", parent);
            // The label is moved under the holder that Fill created.
            fps.fpsLabel.transform.SetParent(fps.fpsHolder, false);
        }

        static void Localized(TextMeshProUGUI text, string term, Object callbackTarget, string method)
        {
            var loc = text.gameObject.AddComponent<Localize>();
            loc.Term = term;
            Wire(loc.LocalizeCallBack, callbackTarget, method);
        }

        /// <summary>The all-time canvas prefab: HUD and the windows that stay across loads.</summary>
        static AllTimeCanvas AllTimeCanvasPrefab()
        {
            // The canvas is a template under the calling scene's holder. Prefabs then makes a new
            // inactive holder inside it for the canvas's own prefab fields.
            var atc = Make<AllTimeCanvas>("allTimeCanvas", PrefabHolder);
            var outer = PrefabHolder;
            Prefabs(atc.transform);
            var hud = Make<StoreItems>("hud", atc.transform);
            foreach (var part in new[] { "Star", "Energy", "Pass" })
            {
                var holder = Rect("rect" + part + "Holder", hud.transform);
                // Fields are looked up by pattern, so "Star" sets rectStarHolder, btnStar and
                // txtStarCount. Setting them before Fill keeps this layout.
                typeof(StoreItems).GetField("rect" + part + "Holder").SetValue(hud, holder);
                typeof(StoreItems).GetField("btn" + part).SetValue(hud, Make<Button>("btn" + part, holder));
                typeof(StoreItems).GetField("txt" + part + "Count").SetValue(hud, Make<TextMeshProUGUI>("txt" + part + "Count", holder));
            }
            Fill(hud);
            hud.gameObject.AddComponent<NotificationController>(); // starts once StoreItems.Instance is set
            Build<AlertWindow>("alertWindow", atc.transform);
            Build<ConfirmWindow>("confirmWindow", atc.transform);
            Build<BlockingMSGWindow>("blockingMSGWindow", atc.transform);
            Build<ShopWindow>("shopWindow", atc.transform);
            var settings = Build<SettingsWindow>("settingsWindow", atc.transform);
            // Fill made both objects as separate children, so the button is moved into its holder.
            settings.btnRestorePurchase.transform.SetParent(settings.restorePurchaseHolder.transform, false);
            var credits = Build<CreditsWindow>("creditsWindow", atc.transform);
            var drag = Set(credits.scrollRect.gameObject.AddComponent<ScrollDrag>(), Fill);
            // The scroll view's drag events are wired to the credits window's handlers by method
            // name.
            Wire(drag.eventBeginDrag, credits, "onScrollDragBegin");
            Wire(drag.eventEndDrag, credits, "onScrollDragEnd");
            Build<LanguageWindow>("languageWindow", atc.transform);
            // Fill creates the canvas's remaining fields as direct children named after them. That
            // is where the btnModal and blockingRect children come from, and Commands.Covered
            // looks them up by these names.
            Fill(atc);
            foreach (var name in new[] { "btnModal", "blockingRect" })
                atc.transform.Find(name).gameObject.SetActive(false);
            // Restoring the outer holder sends later prefab templates back to the scene's holder.
            PrefabHolder = outer;
            return atc;
        }

        /// <summary>
        /// Indexed by level minus 1 for world 1. Level 2 gets Jump, and levels past 4 get no entry
        /// from this table.
        /// </summary>
        static readonly TutorialController.Type[] World1Tutorials =
        {
            TutorialController.Type.Move, TutorialController.Type.Jump, TutorialController.Type.WallJump, TutorialController.Type.LongJump
        };

        static void Level(int buildIndex)
        {
            int world = Levels[buildIndex][0], level = Levels[buildIndex][1];
            Make<EventSystem>("EventSystem");
            var scene = Obj("Level");
            Prefabs(scene.transform);
            // The Environment layer is passed to Layout. The Player layer is given to the player
            // object.
            int environment = LayerMask.NameToLayer("Environment"), player = LayerMask.NameToLayer("Player");

            var camObj = Obj("Main Camera");
            camObj.tag = "MainCamera";
            camObj.transform.position = new Vector3(0, 10, -10);
            var cam = camObj.AddComponent<Camera>();
            cam.orthographicSize = 50f;
            // Dead zones are set after Fill, since Rect is a struct that Fill never touches.
            var dz = Set(camObj.AddComponent<DeadzoneCamera>(), Fill);
            dz.normalDeadZone = new Rect(-8, -20, 16, 30);
            dz.downDeadZone = new Rect(-8, -10, 16, 30);
            dz.upDeadZone = new Rect(-8, -30, 16, 30);
            dz.middleDeadZone = new Rect(-8, -15, 16, 30);
            dz.halfVerticalZone = new Rect(-8, -25, 16, 50);
            dz.cameraMaxSpeed = 40; // catches up with a run after a camera trigger

            var specifics = Make<LevelSpecifics>("LevelSpecifics", scene.transform);
            // World numbers start at 1 and the enum at 0, so world 2 maps to the enum's second
            // value.
            specifics.worldType = (LevelController.World)(world - 1);
            specifics.secondStarTime = 4f;
            specifics.thirdStarTime = 2f;
            if (world == 1 && level <= World1Tutorials.Length) specifics.tutorialType = World1Tutorials[level - 1];
            specifics.showMobileHoldingPose = world == 1 && level == 1;
            specifics.showLeftHandedMsg = world == 1 && level == 4;
            // World 2 level 1 gets the small-jump tutorial instead of any world 1 setting.
            if (world == 2 && level == 1)
            {
                specifics.tutorialType = TutorialController.Type.SmallJump;
                specifics.smallJumpTutorialNeeded = true;
            }

            var playerObj = Obj("Player", null, player);
            playerObj.tag = "Player";
            playerObj.transform.position = new Vector3(0, 1, 0);
            playerObj.AddComponent<Rigidbody2D>();
            Box(playerObj, 2, 2);
            playerObj.AddComponent<SpriteRenderer>();
            playerObj.AddComponent<Animator>();
            var trailRoot = Obj("trailRoot", playerObj.transform);
            Make<TrailRenderer>("trail", trailRoot.transform);
            var pc = Set(playerObj.AddComponent<PlayerController>(), Fill);
            // The player counts both Environment and Bouncing Pad layers as ground.
            pc.standableLayer = LayerMask.GetMask("Environment", "Bouncing Pad");
            Set(playerObj.AddComponent<PlayerShadow>(), Fill);
            Set(playerObj.AddComponent<PlayerTrail>(), Fill);
            // The particle objects Fill created start inactive.
            foreach (var ps in new[] { pc.destroyedParticle, pc.teleportOutParticle }) ps.gameObject.SetActive(false);

            var canvasObj = Obj("LevelCanvas");
            // The tutorial part is built before the level canvas and moved last at the end, so it
            // is drawn over the canvas.
            var tutorial = TutorialPart(canvasObj.transform);

            var lc = Make<LevelController>("LevelController", scene.transform);
            lc.canvas = Make<Canvas>("canvas", canvasObj.transform);
            lc.hudRect = Rect("hudRect", lc.canvas.transform);
            foreach (var n in new[] { "btnPause", "btnPauseExtended", "btnReload", "btnReloadExtended", "btnTutorial" })
                typeof(LevelController).GetField(n).SetValue(lc, Make<Button>(n, lc.hudRect));
            lc.txtTimer = Make<TextMeshProUGUI>("txtTimer", lc.hudRect);
            lc.txtLevel = Make<TextMeshProUGUI>("txtLevel", lc.canvas.transform);
            lc.txtLevel.gameObject.AddComponent<CanvasGroup>();
            lc.txtAttempt = Make<TextMeshProUGUI>("txtAttempt", lc.canvas.transform);
            lc.txtAttempt.gameObject.AddComponent<CanvasGroup>();
            lc.levelCompletedWindow = CompletedWindow(lc.canvas.transform);
            // This template sits under this level's Prefabs holder.
            lc.allTimeCanvas = AllTimeCanvasPrefab();
            lc.laserHitLayerMask = LayerMask.GetMask("Environment");
            lc.playerSeenLayerMask = LayerMask.GetMask("Environment", "Player");
            // The rest of LevelController's references go under the canvas rather than under its
            // own object. Only there are they subject to the canvas's enabled check in
            // Commands.Visible.
            FillUnder(lc, lc.canvas.transform);
            // The modal is created by the FillUnder above and starts inactive.
            lc.modal.SetActive(false);
            lc.uiTapToRestart.isVisible = true; // shown whenever the game turns it on
            Make<TextMeshProUGUI>("txtTapToRestart", lc.uiTapToRestart.transform).text = "Tap to restart";
            lc.pauseWindow.txtUnpauseTimer.gameObject.AddComponent<CanvasGroup>();
            lc.pauseWindow.txtUnpauseTimer.transform.SetParent(lc.canvas.transform, false); // the countdown shows after the window hid
            // The window's canvas group is the one just added to the timer text.
            lc.pauseWindow.cgUnpauseTimer = lc.pauseWindow.txtUnpauseTimer.GetComponent<CanvasGroup>();
            foreach (var pool in new[] { lc.poolPuffParticle, lc.poolSparkParticle, lc.poolHitParticle })
            {
                // Each pool's prefab template, made by Fill, gets a one-second particle system.
                var particles = pool.prefab.gameObject.AddComponent<ParticleSystem>();
                particles.duration = 1;
                particles.stopAction = ParticleSystemStopAction.Disable; // done, it goes back to its pool
            }

            var input = Build<InputController>("InputController", lc.canvas.transform);
            // The thumb gets an image and, like the HUD modal, starts hidden.
            input.joystickThumb.AddComponent<Image>();
            input.joystickThumb.SetActive(false);
            input.imgHudModal.gameObject.SetActive(false);
            input.invalidAreaHints.Add("Swipe in the lower half of the screen");
            // As the last child of the level canvas root, the tutorial comes after the canvas in
            // drawing order. Find therefore prefers its objects over same-named ones in the
            // canvas.
            tutorial.transform.SetAsLastSibling();

            Build<SettingsButton>("settingsButton", lc.canvas.transform);
            Build<EnergyRequiredWindow>("energyRequiredWindow", lc.canvas.transform);
            var share = Build<ShareWindow>("shareWindow", lc.canvas.transform);
            // The camera flash image starts hidden.
            share.imgCameraFlush.gameObject.SetActive(false);
            FpsCounter(lc.canvas.transform);

            Layout(scene.transform, environment);
        }

        static TutorialController TutorialPart(Transform canvas)
        {
            var tc = Make<TutorialController>("TutorialController", canvas);
            tc.postureHolder = Obj("postureHolder", tc.transform);
            tc.postureHolderButton = Make<Button>("postureHolderButton", tc.postureHolder.transform);
            tc.postureHolder.SetActive(false);
            tc.tutorialWindow = Make<UIElement>("tutorialWindow", tc.transform);
            tc.tutorialWindow.gameObject.SetActive(false);
            // Every public GameObject field ending in "Holder", apart from postureHolder, gets an
            // inactive holder in the tutorial window. Each holder has an Animator with a
            // TutorialAnimState behaviour.
            foreach (var f in typeof(TutorialController).GetFields())
            {
                if (f.FieldType != typeof(GameObject) || !f.Name.EndsWith("Holder") || f.Name == "postureHolder") continue;
                var holder = Obj(f.Name, tc.tutorialWindow.transform);
                holder.AddComponent<Animator>().AddBehaviour<TutorialAnimState>();
                holder.SetActive(false);
                f.SetValue(tc, holder);
            }
            tc.tutorialWindowCloseButtonHolder = Obj("tutorialWindowCloseButtonHolder", tc.tutorialWindow.transform).transform;
            tc.btnTutorialWindowClose = Make<Button>("btnTutorialWindowClose", tc.tutorialWindowCloseButtonHolder);
            foreach (var n in new[] { "txtTitle", "txtDirection" })
                typeof(TutorialController).GetField(n).SetValue(tc, Make<TextMeshProUGUI>(n, tc.tutorialWindow.transform));
            tc.tglDontShow = Make<Toggle>("tglDontShow", tc.tutorialWindow.transform);
            // Fill creates only what the hand-made parts above leave empty.
            Fill(tc);
            return tc;
        }

        static LevelCompletedWindow CompletedWindow(Transform canvas)
        {
            var w = Make<LevelCompletedWindow>("levelCompletedWindow", canvas);
            w.uiElmWindow = w.gameObject.AddComponent<UIElement>();
            w.elemButtonList = Make<UIElement>("elemButtonList", w.transform);
            foreach (var n in new[] { "btnNext", "btnRestart", "btnQuit", "btnAds" })
                typeof(LevelCompletedWindow).GetField(n).SetValue(w, Make<Button>(n, w.elemButtonList.transform));
            w.txtButtonNext = Make<TextMeshProUGUI>("txtButtonNext", w.btnNext.transform);
            w.txtButtonAds = Make<TextMeshProUGUI>("txtButtonAds", w.btnAds.transform);
            w.imgWatchAds = Make<Image>("imgWatchAds", w.btnAds.transform);
            w.shareButtonHolder = Obj("shareButtonHolder", w.transform).transform;
            w.btnShare = Make<Button>("btnShare", w.shareButtonHolder);
            w.recordingButtonHolder = Obj("recordingButtonHolder", w.transform).transform;
            w.btnRecording = Make<Button>("btnRecording", w.recordingButtonHolder);
            Fill(w);
            // These elements are shown right away rather than left for the game to show.
            foreach (var e in new[] { w.elemButtonList, w.elemTextBest, w.elemStarLeft, w.elemStarMiddle, w.elemStarRight }) e.Show(true);
            return w;
        }

        /// <summary>The level's small layout: floor, start, end point, wall, spike, camera limits and one of each level item.</summary>
        static void Layout(Transform scene, int environment)
        {
            // The floor is centred at (0, -1) and is 120 wide and 2 high, so its top is at y 0 and
            // it spans x from -60 to 60.
            var floor = Block("floor", scene, 0, -1, 120, 2, "Environment");
            // The wall stands right of the start, covering x 11 to 13 and y 3 to 15.
            Block("wall", scene, 12, 9, 2, 12, "Environment");
            Block("endPoint", scene, 30, 1.5f, 2, 3, "End Point");
            Block("spike", scene, -12, 0.5f, 2, 1, "Obstacle", "Spike");
            Block("bouncingPad", scene, -25, 0.25f, 3, 0.5f, "Bouncing Pad").AddComponent<BouncingPad>(); // past the spike: jump it
            // Placed well below the floor, at y -20.
            var bottom = Obj("bottomLimit", scene);
            bottom.transform.position = new Vector3(0, -20, 0);
            bottom.AddComponent<BottomLimit>();

            // Layer 2 is Unity's built-in Ignore Raycast layer. The trigger is a 30 by 30 box
            // around the start.
            var initial = Obj("initialCameraTrigger", scene, 2);
            Box(initial, 30, 30, true);
            Set(initial.AddComponent<InitialCameraTrigger>(), Fill).leftLimit = new CameraLimit { isActive = true, value = 0 }; // met running left from the start
            var trigger = Obj("cameraTrigger", scene, 2);
            // The box spans x from -60 to -20 and y from -3 to 33, the pad and shooter side.
            // Entering it switches the camera to the Up view, capped at y 12.
            trigger.transform.position = new Vector3(-40, 15, 0);
            Box(trigger, 40, 36, true); // the bouncing pad's way up and the shooter's side
            var ct = Set(trigger.AddComponent<CameraTrigger>(), Fill);
            ct.viewMode = DeadzoneCamera.ViewMode.Up;
            ct.forceViewMode = true; // entered while running, the player is already outside the dead zone
            ct.topLimit = new CameraLimit { isActive = true, value = 12 };

            // the level items stand on an upper floor, out of the way of the run from start to end point; the pad throws
            // the player up through its gap: onto the shooter's side (left), or, swiping right on the way, onto the rest
            const float up = 20;
            // The upper floor has its top at y 20 and covers x -60 to -33, -23 to -3, 11 to 18 and
            // 22 to 60. The gaps are at -33 to -23 (above the pad at -25), -3 to 11 (the moving
            // platform) and 18 to 22 (the falling block).
            Block("upperFloor", scene, -46.5f, up - 1, 27, 2, "Environment");
            Block("upperFloor", scene, -13, up - 1, 20, 2, "Environment");
            Block("upperFloor", scene, 14.5f, up - 1, 7, 2, "Environment"); // then the falling part of the floor, then the rest
            Block("upperFloor", scene, 41, up - 1, 38, 2, "Environment");
            var moving = Obj("movingObject", scene); // across the floor's hole, a step down: landed on, it carries the player
            moving.transform.position = new Vector3(2, up - 2, 0);
            // Block places the platform at world (2, 18), the same spot as its parent.
            var platform = Block("platform", moving.transform, 2, up - 2, 10, 1, "Environment");
            platform.AddComponent<Rigidbody2D>();
            var mo = Set(moving.AddComponent<MovingObject>(), Fill);
            mo.range = 4;
            mo.time = 2;

            var triggered = Obj("triggeredMovingObject", scene);
            triggered.transform.position = new Vector3(-15, up + 8, 0);
            Block("platform", triggered.transform, -15, up + 8, 4, 1, "Environment").AddComponent<Rigidbody2D>();
            var tmo = Set(triggered.AddComponent<MovingObject>(), Fill);
            tmo.range = 6;
            tmo.direction = MovingObject.Direction.Vertical;
            tmo.startWhenTriggered = true;
            // The trigger plate lies on the upper floor under the waiting platform at (-15, 28).
            // Touching it calls "triggered", which starts the vertical move.
            var pressure = Block("colliderTrigger", scene, -15, up + 0.5f, 4, 1, "Default");
            pressure.GetComponent<BoxCollider2D>().isTrigger = true;
            // Moved to the Ignore Raycast layer after Block put it on Default.
            pressure.layer = 2;
            Wire(Set(pressure.AddComponent<ColliderTrigger>(), Fill).triggerEvent, tmo, "triggered");

            Set(Block("rotatingObject", scene, 30, up + 7, 6, 1, "Obstacle", "Blade").AddComponent<RotatingObject>(), Fill).time = 3; // a jump under it meets it
            Set(Block("intervalRotatingObject", scene, 38, up + 7, 6, 1, "Obstacle", "Blade").AddComponent<IntervalRotatingObject>(), Fill);
            var scaling = Block("scalingObject", scene, 5, up + 15, 1, 3, "Obstacle", "Spike");
            Set(scaling.AddComponent<ScalingObject>(), Fill);
            // The spike starts just above the scaling pillar at (5, 35).
            var attached = Block("attachedSpike", scene, 5, up + 17, 1, 1, "Obstacle", "Spike").AddComponent<AttachedObject>();
            attached.attachToCollider = scaling.GetComponent<BoxCollider2D>(); // rides the top of the growing pillar
            attached.attachToSide = AttachedObject.AttachTo.Top;
            var onOff = Block("onOffObject", scene, 10, up + 15, 2, 2, "Obstacle", "Spike");
            var indicator = Obj("indicator", scene);
            indicator.transform.position = onOff.transform.position;
            // The indicator shares the on/off object's position and starts inactive.
            indicator.SetActive(false);
            var oo = Set(onOff.AddComponent<OnOffObject>(), Fill);
            oo.indicator = indicator;
            oo.onDuration = 2;
            oo.offDuration = 3;
            // The 4-wide falling block fills the upper floor's gap from x 18 to 22 at floor
            // height.
            Block("fallingObject", scene, 20, up - 1, 4, 2, "Environment").AddComponent<FallingObject>();
            Set(Obj("autoRotator", scene).AddComponent<AutoRotator>(), Fill).RotationSpeed = 90;

            var laserObj = Obj("laser", scene, LayerMask.NameToLayer("Laser"));
            laserObj.tag = "Laser";
            laserObj.transform.position = new Vector3(48, up + 12, 0); // down to the floor, where the run on it goes
            laserObj.transform.localEulerAngles = new Vector3(0, 0, 180);
            var laser = laserObj.AddComponent<Laser>();
            laser.length = 10;
            laser.hitObstacle = true;
            // lengthForHitObstacle is set along with hitObstacle.
            laser.lengthForHitObstacle = 30;
            Fill(laser);
            Set(Obj("laserIndicator", scene).AddComponent<LaserIndicatorObject>(), Fill).laser = laser;

            var shooterObj = Obj("shooter", scene);
            shooterObj.transform.position = new Vector3(-55, up + 12, 0);
            var look = Set(shooterObj.AddComponent<LookAtObject>(), Fill);
            var shooter = shooterObj.AddComponent<ShooterObject>();
            shooter.angleRestriction = look;
            shooter.hitAreaEnabled = true;
            shooter.speed = 40;
            shooter.turnSpeed = 5;
            shooter.poolManager = Make<PoolManager>("missilePool", scene);
            shooter.poolManager.initializedObject = 3;
            // The missile template goes under the level's prefab holder. The pool is set to 3
            // initialized objects.
            var missile = Obj("missile", PrefabHolder, LayerMask.NameToLayer("Obstacle"));
            missile.SetActive(false); // saved inactive: the pool's copies wake when shot
            missile.tag = "Missile";
            Box(missile, 1, 0.5f);
            missile.AddComponent<Rigidbody2D>().gravityScale = 0;
            missile.AddComponent<TrailRenderer>();
            Make<SpriteRenderer>("sprite", missile.transform);
            var so = missile.AddComponent<ShootingObject>();
            // The missile's rigidbody, added just above with gravity off, is handed to its
            // ShootingObject.
            so.rigid = missile.GetComponent<Rigidbody2D>();
            shooter.poolManager.prefab = Set(so, Fill);
            Fill(shooter);
            var area = Obj("hitArea", scene, 2);
            area.transform.position = new Vector3(-46.5f, up + 8, 0);
            // The hit area covers x -60 to -33 and y 20 to 36, over the shooter's stretch of upper
            // floor. Entering and leaving it call the shooter's handlers.
            Box(area, 27, 16, true);
            var ct2 = Set(area.AddComponent<ColliderTrigger>(), Fill);
            Wire(ct2.triggerEvent, shooter, "OnEnterHitArea");
            Wire(ct2.triggerExitEvent, shooter, "OnExitHitArea");

            foreach (var x in new[] { -20f, 20f })
            {
                // Two circular lights stand at x -20 and 20, at height 10.
                var light = Obj("light", scene).AddComponent<DynamicLight2D.DynamicLight>();
                light.transform.position = new Vector3(x, 10, 0);
                light.light2DType = DynamicLight2D.DynamicLight.Light2DType.Circular;
            }
        }
    }
}
