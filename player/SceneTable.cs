// The scenes and prefabs that are not written: for each scene name the scripts load, the root
// components the scene has (its managers), and for each prefab loaded from Resources the components
// the code reads from it. Every other reference is filled by the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class SceneTable
    {
        /// <summary>The roots of a single game scene (declared before the table that reads it).</summary>
        static readonly Type[] SingleGameScene =
        {
            typeof(GeneralLoadingScreen), typeof(GameSceneAssetRef), typeof(SingleModeGameSceneManager), typeof(SingleModeCodingGameManager),
            typeof(SingleModeGameSceneUIManager), typeof(LCStageMapManager), typeof(LCCommandManager), typeof(LCCommandUIManager),
            typeof(LCStageResult), typeof(ResultPanel), typeof(LCStarConditionManager), typeof(LCARModeManager), typeof(LCInGameTutorial),
            typeof(TutorialManager), typeof(GameLanguageManager), typeof(InGameTutorialLanguageManager), typeof(CameraSlideController)
        };

        /// <summary>
        /// Maps each scene name to the types of its root objects. Install hands the keys to
        /// SceneManager.BuildOrder, and Build adds one new root object per listed type, in the
        /// listed order. Keys are compared case-sensitively, so "login" and "Login" are two
        /// separate entries that happen to list the same roots. "VerifyAppData_SOD" has an empty
        /// array: building it logs no error and adds no roots. The ARKit and Vuforia entries each
        /// get a new array, SingleGameScene with InGameDeveloperMode appended. The interactive
        /// lesson entry holds the SingleGameScene array itself.
        /// </summary>
        public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
        {
            ["VerifyAppData"] = new Type[]
            {
                typeof(VerifyAppData), typeof(VerifyAppDataUIManager), typeof(LCLoginManager), typeof(LCLoginUIManager),
                typeof(DecreteSwipeImagePanelManager), typeof(UniWebViewController), typeof(SettingsPanelModel), typeof(LCSettingsPanelView),
                typeof(ProgramButtonController), typeof(GeneralLoadingScreen), typeof(TeacherInvitation), typeof(QrCodeScanningManager)
            },
            ["VerifyAppData_SOD"] = new Type[] {  },
            ["login"] = new Type[] { typeof(LoginManager), typeof(LoginLanguageManager), typeof(GeneralErrorLanguageManager) },
            ["Login"] = new Type[] { typeof(LoginManager), typeof(LoginLanguageManager), typeof(GeneralErrorLanguageManager) },
            ["LevelMap"] = new Type[]
            {
                typeof(GeneralLoadingScreen), typeof(ChooseLevelManager), typeof(TutorialManager), typeof(SettingsPanel), typeof(TeacherInvitation),
                typeof(LevelMapManagerOld)
            },
            ["StageMap"] = new Type[]
            {
                typeof(GeneralLoadingScreen), typeof(LevelMapManager), typeof(LevelMapPaging), typeof(StageDescriptionPanel), typeof(SettingsPanel),
                typeof(TeacherInvitation), typeof(StageMapTutorial)
            },
            ["LearningCenterLevel"] = new Type[]
            {
                typeof(LearningCenterLevelManager), typeof(LearningCenterLevelUIManager), typeof(StageDescriptionPanel),
                typeof(LearningCenterLoginManager), typeof(LearningCenterTutorialManager), typeof(TutorialManager),
                typeof(DecreteSwipeImagePanelManager), typeof(SettingsPanelModel), typeof(LCSettingsPanelView),
                typeof(LearningCenterLanguageManager), typeof(TeacherInvitation), typeof(UniWebViewController), typeof(ChapterPagingDragController),
                typeof(LevelDeveloperMode)
            },
            ["InAppReport"] = new Type[] { typeof(IARManager), typeof(IARUIManager) },
            ["ARGameMode_Single_ARKit"] = SingleGameScene.Append(typeof(InGameDeveloperMode)).ToArray(),
            ["ARGameMode_Single_Vuforia"] = SingleGameScene.Append(typeof(InGameDeveloperMode)).ToArray(),
            ["ARGameMode_Single_InteractiveLesson"] = SingleGameScene,
            ["ARGameMode_Collaboration"] = new Type[]
            {
                typeof(GameSceneAssetRef), typeof(CollaborationGameSceneManager), typeof(CollaborationCodingGameManager),
                typeof(CollaborationGameSceneUIManager), typeof(LCMultiplayerManager), typeof(CollaborationPauseMenu), typeof(LCStageMapManager),
                typeof(LCCommandManager), typeof(LCCommandUIManager), typeof(LCStageResult), typeof(ResultPanel), typeof(LCStarConditionManager),
                typeof(GameLanguageManager)
            },
            ["ARGameMode_ACG"] = new Type[]
            {
                typeof(GameSceneAssetRef), typeof(CollaborationGameSceneManager), typeof(CollaborationCodingGameManager),
                typeof(CollaborationGameSceneUIManager), typeof(LCMultiplayerManager), typeof(LCStageMapManager), typeof(LCCommandManager),
                typeof(LCCommandUIManager), typeof(LCStageResult), typeof(ResultPanel), typeof(GameLanguageManager)
            },
            ["ARGameMode_ClassroomCollab"] = new Type[]
            {
                typeof(GameSceneAssetRef), typeof(ClassroomGameSceneManager), typeof(ClassroomCodingGameManager),
                typeof(ClassroomGameSceneUIManager), typeof(LCStageMapManager), typeof(LCStageResult), typeof(LCStarConditionManager),
                typeof(LCMultiplayerManager), typeof(GameLanguageManager)
            },
            ["ARGameMode_CreativeSpace"] = new Type[]
            {
                typeof(GameSceneAssetRef), typeof(CSGameSceneManager), typeof(CSCodingGameManager), typeof(CSGameSceneUIManager),
                typeof(CSGameMapManager), typeof(CSCommandUIManager), typeof(CSGameResult), typeof(CSResultPanelManager),
                typeof(LCStarConditionManager), typeof(CSCameraSlideControl)
            },
            ["ARBoardGame_Game1Only"] = new Type[]
            {
                typeof(GameSceneAssetRef), typeof(ARBoardGameManager), typeof(ARBoardGameUIManager), typeof(ImageTargetManager),
                typeof(SpaceWalkCoreGameManager), typeof(SpeedMatchCoreGameManager), typeof(ThunderGoCoreGameManager), typeof(EndGamePanelManager),
                typeof(EndGamePanelUIManager), typeof(ARBoardGameVFXManager), typeof(SpaceWalkCoreGameUIManager),
                typeof(SpeedMatchCoreGameUIManager), typeof(SpeedMatchEndGameUIManager), typeof(ThunderGoCoreGameUIManager),
                typeof(ARBoardGameResultPanelManager), typeof(ARBGCodingGameManager), typeof(ARBGCommandManager), typeof(ARBGCommandUIManager),
                typeof(LCCommandManager), typeof(ARBoardGamePrepareBoardPanelManager), typeof(ARBGInstructionCanvasManager),
                typeof(VirtualButtonController), typeof(CustomVuforiaManager)
            },
            ["Classroom"] = new Type[]
            {
                typeof(ClassroomManager), typeof(ClassroomSceneUIManager), typeof(ClassroomModeCommonUIObjectManager),
                typeof(ClassroomLoginPanelController), typeof(ClassroomGeneralBottomBarManager),
                typeof(ClassroomCollabQuestionSelectionPanelManager), typeof(CRAssignmentPanelManager)
            },
            ["ClassroomSelectLevel"] = new Type[] { typeof(ClassroomSelectLevelManager), typeof(ClassroomSelectLevelUIManager), typeof(CreativeSpaceQuestionDetailPanelManager) },
            // The logging library's test screen, with the frame-rate overlays; only the start's --scene opens it.
            ["PLLogDemo"] = new Type[] { typeof(PLLogDemoManager), typeof(FPSDisplay), typeof(MobileUtilsScript) },
            ["CreativeSpace"] = new Type[]
            {
                typeof(CreativeSpaceSceneManager), typeof(CreativeSpaceMapCreationManager), typeof(CSMapEditingSceneUIManager),
                typeof(CSRelocationControlButtonManager), typeof(CSMapCreatorInfoInputPanelManager), typeof(CreativeSpaceQuestionDetailPanelManager)
            },
            ["InteractiveLessons"] = new Type[]
            {
                typeof(InteractiveLessonsManager), typeof(TextbookCanvasController), typeof(InteractiveLessonsUIManager),
                typeof(TextbookDownloadManager), typeof(TextbookEditModeController), typeof(StageDescriptionPanel)
            },
            ["ARMode"] = new Type[]
            {
                typeof(GeneralLoadingScreen), typeof(ARModeManager), typeof(StageMapManager), typeof(CommandManager), typeof(StageResult),
                typeof(MultiplayerManager), typeof(InGameTutorial), typeof(TutorialManager), typeof(StarConditionManager),
                // The crystals' perspective camera, which a collected crystal's message turns to.
                typeof(LCStageMapManager)
            },
            ["AR_GameScene01"] = new Type[] { typeof(CharacterMove) },
            ["ARBoard_VumarkQuestion"] = new Type[] { typeof(SwitchScene) },
            ["ARBoard_Footprint"] = new Type[] { typeof(SwitchScene) },
        };

        /// <summary>
        /// Maps a Resources name to the components BuildPrefab adds to a new object of that name. A
        /// name missing here makes BuildPrefab return null. Both popup canvases carry the same view
        /// controller type, so they differ only in name.
        /// </summary>
        public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
        {
            ["LCGeneralPopupCanvas"] = new[] { typeof(LCGeneralAlertPopupViewController) },
            ["LCGeneralPopupCanvas_Type2"] = new[] { typeof(LCGeneralAlertPopupViewController) },
            ["LCGeneralLoadingCanvas"] = new[] { typeof(UnityEngine.UI.Canvas) },
        };

        /// <summary>What a field holds in the scene, where a blank placeholder would not do.</summary>
        public sealed class Part
        {
            /// <summary>
            /// Whether the placeholders made by FillField's single-object and many-object branches
            /// start active. Inactive clears it; the container and contained branches ignore it and
            /// always make active objects.
            /// </summary>
            public bool Active = true;
            /// <summary>
            /// Passed as MakePlaceholder's prefab flag in the same two branches as Active. Set by
            /// Prefab; every other helper leaves it false.
            /// </summary>
            public bool Prefab;
            /// <summary>
            /// How many items the list, container and many-object branches make. It defaults to 1,
            /// so a Part from With or Inactive still yields a one-item array or list when the field
            /// is an array or list.
            /// </summary>
            public int Count = 1;
            /// <summary>
            /// Component types for each placeholder the single, many and container branches make.
            /// It is empty by default, so such placeholders carry no extra components.
            /// </summary>
            public Type[] Components = new Type[0];
            /// <summary>
            /// Makes FillField return the owner's own GameObject, passed through Engine.ValueFor
            /// with the field's type. It is checked right after Build, so it wins over every other
            /// flag.
            /// </summary>
            public bool IsSelf;
            /// <summary>
            /// A component type searched for in the scene. With IsList it drives the list branch.
            /// Otherwise FillField takes the first object found, or makes a new one named after the
            /// type.
            /// </summary>
            public Type SceneObject;
            /// <summary>
            /// Selects the list branch. FillField checks it before the single SceneObject branch,
            /// so a Part from Objects never takes the single path.
            /// </summary>
            public bool IsList;
            /// <summary>
            /// Asks for a wrapper object named after the field plus "Container". The field gets the
            /// wrapper's child, not the wrapper.
            /// </summary>
            public bool Contained;
            /// <summary>
            /// Asks for a parent object named after the field. It holds Count children, named field
            /// name plus index, each carrying Components.
            /// </summary>
            public bool IsContainer;
            /// <summary>
            /// Overrides the single placeholder's name; null falls back to the field name. Only the
            /// non-collection branch reads it.
            /// </summary>
            public string Name;
            /// <summary>
            /// Layer given to the single placeholder. It is assigned even when it stays 0, so any
            /// layer the placeholder got on creation is overwritten.
            /// </summary>
            public int Layer;
            /// <summary>
            /// When set, FillField returns its result for the field and ignores every other setting
            /// of the Part, because Build is checked first. It receives the component whose field
            /// is being filled.
            /// </summary>
            public Func<Component, object> Build;
        }

        /// <summary>A placeholder object with these components.</summary>
        public static Part With(params Type[] components) => new Part { Components = components };

        /// <summary>An object that the scene keeps inactive until the code shows it.</summary>
        public static Part Inactive(params Type[] components) => new Part { Active = false, Components = components };

        /// <summary>A prefab carrying these components, for Instantiate.</summary>
        public static Part Prefab(params Type[] components) => new Part { Prefab = true, Components = components };

        /// <summary>The scene's object that carries this component.</summary>
        public static Part Scene(Type component) => new Part { SceneObject = component };

        /// <summary>A list of the scene's objects carrying this component, made where the scene has fewer.</summary>
        public static Part Objects(Type component, int count) => new Part { SceneObject = component, Count = count, IsList = true };

        /// <summary>An object that sits inside a container object of its own (the code shows or hides the container).</summary>
        public static Part InContainer() => new Part { Contained = true };

        /// <summary>A placeholder with the name and layer that the code tells it by.</summary>
        public static Part Named(string name, int layer = 0) => new Part { Name = name, Layer = layer };

        /// <summary>A container object holding this many children that carry these components.</summary>
        public static Part Children(int count, params Type[] components) => new Part { Count = count, Components = components, IsContainer = true };

        /// <summary>A value the scene's author set by hand, built from the owner.</summary>
        public static Part Custom(Func<Component, object> build) => new Part { Build = build };

        /// <summary>A text of the loading screen, drawn on its canvas.</summary>
        static Part InCanvas(string name) => Custom(owner => DialogText(((GeneralLoadingScreen)owner).canvas, name));

        /// <summary>A prefab that is a button: this component on it, and a click that calls the handler onClick picks.</summary>
        static T ButtonPrefab<T>(Component owner, string name, Func<T, UnityEngine.Events.UnityAction> onClick, params Type[] more) where T : Component
        {
            // Made active and with the prefab flag on (fourth argument), carrying T, a Button and
            // any extra types in that order. The T instance is found on the new object and
            // returned, so callers reach the GameObject through it.
            T component = Engine.MakePlaceholder(owner, name, true, true, new[] { typeof(T), typeof(UnityEngine.UI.Button) }.Concat(more).ToArray()).GetComponent<T>();
            // onClick receives this very T, so the handler is bound to the prefab's own component.
            // For example, row => row.ChooseLevel yields the ChooseLevel method of this
            // LevelSelect.
            component.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onClick(component));
            return component;
        }

        /// <summary>A button of the scene whose click calls that handler of the scene's T.</summary>
        static Part HandlerButton<T>(string name, Func<T, UnityEngine.Events.UnityAction> handler, params Type[] more) where T : Component => Custom(owner =>
        {
            // A scene object, not a prefab, with an Image and a Button. Extra types are appended,
            // such as the Animator that the single-mode run button asks for.
            GameObject button = Engine.MakePlaceholder(owner, name, true, false, new[] { typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button) }.Concat(more).ToArray());
            // T is looked up only when the button is clicked, not when the field is filled, so the
            // scene's T may be created after this button. Each click repeats the lookup and calls
            // the handler chosen from whatever instance it finds then.
            button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => handler(UnityEngine.Object.FindObjectOfType<T>())());
            return button;
        });

        /// <summary>A filter of the developer level list: its options in the order of the list's filter values, a choice filtering the list.</summary>
        static UnityEngine.UI.Dropdown FilterDropdown(LevelDeveloperMode owner, string name, params string[] options)
        {
            // Placed under owner.allLevelsList, so LevelDeveloperMode.allLevelsList must already
            // be filled when this runs. Both dropdown entries read it.
            UnityEngine.UI.Dropdown dropdown = Engine.MakePlaceholder(owner.allLevelsList.transform, name, true, false, typeof(UnityEngine.UI.Dropdown)).GetComponent<UnityEngine.UI.Dropdown>();
            // Options keep the given order, so index 0 is "All". For the stage filter, index 3 is
            // "2".
            dropdown.AddOptions(options.ToList());
            // The chosen index is not passed on here. Every change just asks the owner to filter
            // its list again.
            dropdown.onValueChanged.AddListener(_ => owner.FilterLevelList());
            return dropdown;
        }

        /// <summary>A result panel's solution dialog: it stands beside the panel, which hides while it shows; its buttons lead back to the panel's handlers.</summary>
        static GameObject SolutionDialog(UnityEngine.Events.UnityAction onView, UnityEngine.Events.UnityAction onClose)
        {
            // A free-standing object with no parent, created inactive. Its two buttons and, later,
            // its three texts become its children.
            GameObject dialog = new GameObject("viewSolutionObj");
            dialog.SetActive(false);
            // Two buttons under the dialog: the view button wired to onView and the close button
            // to onClose. Each is active within the still-inactive dialog.
            foreach ((string name, UnityEngine.Events.UnityAction onClick) in new[] { ("viewSolutionViewBtn", onView), ("viewSolutionCloseBtn", onClose) })
                Engine.MakePlaceholder(dialog.transform, name, true, false, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onClick);
            // Returned so CSResultPanelViewPresenter.viewSolutionObj holds it. The three text
            // entries then read that field to place their texts inside.
            return dialog;
        }

        /// <summary>A text inside a dialog or panel.</summary>
        static UnityEngine.UI.Text DialogText(GameObject dialog, string name) =>
            Engine.MakePlaceholder(dialog.transform, name, true, false, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();

        /// <summary>The older stage's four astronauts, one scene object each that the stage, its commands and its result share; each walks into triggers.</summary>
        static PlayerController[] ScenePlayers(Component owner)
        {
            // PlayerControllers already in the scene are reused, the inactive ones included by the
            // true argument. This way CommandManager, StageResult and StageMapManager
            // playerControllers share one set.
            PlayerController[] players = UnityEngine.Object.FindObjectsOfType<PlayerController>(true);
            // Returns however many exist, even when that is fewer or more than four.
            if (players.Length > 0) return players;
            // This runs only when none exist. Whichever of the three fields is filled first makes
            // a "players" holder under its owner. Later calls find the players it made and return
            // them instead.
            GameObject holder = Engine.MakePlaceholder(owner, "players", true, false);
            // Four players named player0 to player3, each with a BoxCollider and a Rigidbody
            // besides the PlayerController, returned in that order.
            return Enumerable.Range(0, 4).Select(i => Engine.MakePlaceholder(holder.transform, "player" + i, true, false, typeof(PlayerController), typeof(BoxCollider), typeof(Rigidbody)).GetComponent<PlayerController>()).ToArray();
        }

        /// <summary>The other players' status objects of a multiplayer scene.</summary>
        static Transform OtherPlayers(Component owner)
        {
            // Makes a new container under the owner on every call.
            // LCMultiplayerManager.otherPlayers calls it only when it cannot get a non-null
            // otherPlayersPanelTransform from a CollaborationGameSceneUIManager.
            GameObject container = Engine.MakePlaceholder(owner, "otherPlayersPanelTransform", true, false);
            // Three status children, otherPlayer0 to otherPlayer2, each with an
            // InGamePlayerStatus.
            for (int i = 0; i < 3; i++) Engine.MakePlaceholder(container.transform, "otherPlayer" + i, true, false, typeof(InGamePlayerStatus));
            // The container's transform is returned, not the GameObject, matching the
            // transform-typed fields that use it.
            return container.transform;
        }

        /// <summary>
        /// A floating control made under the relocation manager, active and not a prefab, with an
        /// Image and a Button.
        /// </summary>
        static GameObject RelocationButton(CSRelocationControlButtonManager manager, string name, UnityEngine.Events.UnityAction onClick)
        {
            GameObject button = Engine.MakePlaceholder(manager, name, true, false, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
            // The click runs the given manager handler. The button's object is returned, so
            // callers may ignore it or store it.
            button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onClick);
            return button;
        }

        /// <summary>A map tile: its brick and the anchor that holds a placed object, and its collider on the tile layer 22.</summary>
        static GameObject TilePrefab(Component owner, string name)
        {
            // Made active and as a prefab, carrying the tile behaviour and a BoxCollider. The name
            // tells the light and dark templates apart.
            GameObject tile = Engine.MakePlaceholder(owner, name, true, true, typeof(CSTileBehaviour), typeof(BoxCollider));
            tile.layer = 22;
            CSTileBehaviour behaviour = tile.GetComponent<CSTileBehaviour>();
            // The brick and the placing anchor are empty child objects of the tile, assigned
            // straight into the behaviour's fields.
            behaviour.brickTransform = Engine.MakePlaceholder(tile.transform, "brick", true, false).transform;
            behaviour.additionalPlacingTrans = Engine.MakePlaceholder(tile.transform, "additionalPlacingTrans", true, false).transform;
            // Both templates go into tileTemplateArray, light first, then dark.
            return tile;
        }

        /// <summary>A command panel: its blocks stacked by a layout group, on a canvas that draws 100 px to the camera's unit.</summary>
        static Part AnswerPanel(string name) => Custom(owner =>
        {
            // Built active under the owner as a scene object, with a vertical layout group
            // stacking its children.
            GameObject panel = Engine.MakePlaceholder(owner, name, true, false, typeof(UnityEngine.UI.VerticalLayoutGroup));
            // Scaling by 0.01: a block 150 units wide in the panel's local space spans 1.5 units
            // in the world.
            panel.transform.localScale = Vector3.one * 0.01f;
            return panel;
        });

        /// <summary>The component's own object, as when a field points at the object it sits on.</summary>
        public static Part Self() => new Part { IsSelf = true };

        /// <summary>An array or list of this many placeholders.</summary>
        public static Part Many(int count, params Type[] components) => new Part { Count = count, Components = components };

        /// <summary>Keyed "Component.field".</summary>
        public static readonly Dictionary<string, Part> Fields = new Dictionary<string, Part>
        {
            ["ChooseLevelManager.levelPrefab"] = Prefab(typeof(LevelObject)),
            ["LoginManager.versionCheckPanel"] = Inactive(),
            ["LCSettingsPanelView.languageButtonList"] = Custom(owner => LanguageButtons(((LCSettingsPanelView)owner).settingsLanguagePanel.transform, typeof(LCLanguageButton)).Cast<LanguageButtonBase>().ToList()),
            ["SettingsPanel.languagePanelParentTransform"] = Custom(owner => LanguageButtons(Engine.MakePlaceholder(owner, "languagePanelParentTransform", true, false).transform, typeof(LanguageButton)).First().transform.parent),
            ["SettingsPanel.languageButtonList"] = Custom(owner => ((SettingsPanel)owner).languagePanelParentTransform.GetComponentsInChildren<LanguageButton>(true).ToList()),
            ["LoginManager.versionSkipButton"] = Custom(owner => Engine.MakePlaceholder(((LoginManager)owner).versionCheckPanel.transform, "versionSkipButton", false, false)),
            ["LevelMapManager.levelOneStageContainer"] = Children(2, typeof(EntireStageObject)),
            ["LevelMapManager.levelTwoStageContainer"] = Children(2, typeof(EntireStageObject)),
            ["LevelMapManager.stageDescriptionPanel"] = Scene(typeof(StageDescriptionPanel)),
            ["LevelMapManager.stageDescriptionPanelSmall"] = Scene(typeof(StageDescriptionPanel)),
            ["EntireStageObject.stageObjectsParent"] = Custom(owner =>
            {
                // The route's stage buttons, hidden until the stage list fills them, numbered as the scene draws them.
                GameObject parent = Engine.MakePlaceholder(owner, "stageObjectsParent", true, false);
                // Four stages, with i running from 1 to 4, so names and texts read 1 to 4 rather
                // than starting from 0.
                for (int i = 1; i <= 4; i++)
                {
                    // Each stage starts inactive (third argument false) and carries a
                    // LevelStageObject.
                    LevelStageObject stage = Engine.MakePlaceholder(parent.transform, "stage" + i, false, false, typeof(LevelStageObject)).GetComponent<LevelStageObject>();
                    // The stage image also carries a Button and a Text. Its click calls this
                    // stage's own SetStageLevel.
                    stage.stageImage = Engine.MakePlaceholder(stage, "stageImage", true, false, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Image>();
                    stage.stageImage.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(stage.SetStageLevel);
                    // The number text is a separate child of the stage, beside the image.
                    stage.stageNumberText = Engine.MakePlaceholder(stage, "stageNumberText", true, false, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
                    // stage3 shows "3", so the number text always matches the object's name.
                    stage.stageNumberText.text = i.ToString();
                }
                // The field gets the parent's transform, with the four stages as its children in
                // order.
                return parent.transform;
            }),
            ["LevelStageObject.stars"] = Many(3),
            ["LevelStageObject.rocketShip"] = Inactive(),
            ["GeneralLoadingScreen.loadingText"] = InCanvas("loadingText"),
            ["GeneralLoadingScreen.textBookEditionText"] = InCanvas("textBookEditionText"),
            ["GeneralLoadingScreen.versionNumText"] = InCanvas("versionNumText"),
            ["LearningCenterLevelManager.levelSelectPrefab"] = Custom(owner => ButtonPrefab<LevelSelect>(owner, "levelSelectPrefab", row => row.ChooseLevel).gameObject),
            ["LearningCenterLevelManager.chapterPanelPrefab"] = Prefab(typeof(ChapterPanel), typeof(UnityEngine.UI.Image)),
            ["LearningCenterLevelManager.levelSelectOverlay"] = Inactive(),
            ["LearningCenterLevelManager.levelSelectParent"] = Custom(owner => Engine.MakePlaceholder(((LearningCenterLevelManager)owner).levelSelectOverlay.transform, "levelSelectParent", true, false).transform),
            ["LearningCenterLevelUIManager.missionPanelPrefab_Single"] = Custom(owner => ButtonPrefab<SelectQuestionPanel_Single>(owner, "missionPanelPrefab_Single", tile => tile.OnSelectBtnClick).gameObject),
            ["LearningCenterLevelUIManager.missionPanelPrefab_Collaboration"] = Prefab(typeof(SelectQuestionPanel_Collaboration)),
            ["LearningCenterLevelManager.chapterParent"] = Inactive(typeof(ChapterPanelPaging)),
            ["ChapterPanelPaging.chapterParent"] = Self(),
            ["ChapterPagingDragController.chapterPanelPagingObj"] = Scene(typeof(ChapterPanelPaging)),
            ["TutorialManager.overlay"] = Inactive(),
            ["LCActionBlocksAnswer.tubeLock"] = InContainer(),
            ["LCCommandManager.mainPanelBaseCollider"] = Named("MainCommandsParent", 8),
            ["LCCommandManager.mainPanelTopCollider"] = Named("Main1stChildCollider", 8),
            ["LCCommandManager.functionOnePanelBaseCollider"] = Named("FunctionOneCommandsParent", 8),
            ["LCCommandManager.functionOnePanelTopCollider"] = Named("FunctionOne1stChildCollider", 8),
            ["LCCommandManager.functionTwoPanelBaseCollider"] = Named("FunctionTwoCommandsParent", 8),
            ["LCCommandManager.functionTwoPanelTopCollider"] = Named("FunctionTwo1stChildCollider", 8),
            ["ClassroomCommandManager.uiManager"] = With(typeof(ClassroomCommandUIManager)),
            ["ClassroomCommandManager.joinBtn"] = InContainer(),
            ["ClassroomCommandManager.mainPanelBaseCollider"] = Named("MainCommandsParent", 8),
            ["ClassroomCommandManager.mainPanelTopCollider"] = Named("Main1stChildCollider", 8),
            ["ClassroomCommandManager.functionOnePanelBaseCollider"] = Named("FunctionOneCommandsParent", 8),
            ["ClassroomCommandManager.functionOnePanelTopCollider"] = Named("FunctionOne1stChildCollider", 8),
            ["ClassroomCommandManager.functionTwoPanelBaseCollider"] = Named("FunctionTwoCommandsParent", 8),
            ["ClassroomCommandManager.functionTwoPanelTopCollider"] = Named("FunctionTwo1stChildCollider", 8),
            ["LearningCenterLevelManager.stageDescriptionPanel"] = Scene(typeof(StageDescriptionPanel)),
            ["LearningCenterLevelManager.stageDescriptionPanelSmall"] = Scene(typeof(StageDescriptionPanel)),
            ["GameSceneAssetRef.commandTypePrefabMappingList"] = Custom(owner => new List<CommandTypePrefabMapping>
            {
                BlockPrefabs(owner, CommandDetails.CommandType.Directional, typeof(LCActionBlocks)),
                BlockPrefabs(owner, CommandDetails.CommandType.Actions, typeof(LCActionBlocks)),
                BlockPrefabs(owner, CommandDetails.CommandType.Loop, typeof(LCActionBlocks), typeof(LCLoopActionBlock)),
                BlockPrefabs(owner, CommandDetails.CommandType.If, typeof(LCActionBlocks), typeof(LCIfActionBlock)),
                BlockPrefabs(owner, CommandDetails.CommandType.Function, typeof(FunctionActionBlock)),
            }),
            ["GameSceneAssetRef.commandUIMappingList"] = Custom(owner => Enum.GetValues(typeof(CommandDetails.CommandActions)).Cast<CommandDetails.CommandActions>()
                .Select(action => new CommandUIMapping { commandAction = action, actionBlockButtonSprite = new Sprite(), iconSprite = new Sprite() }).ToList()),
            ["LCCommandManager.cSGameResult"] = Custom(owner => (object)UnityEngine.Object.FindObjectOfType<CSGameResult>(true) ?? Engine.LeaveEmpty),
            ["LCCommandManager.stageResult"] = Custom(owner => (object)UnityEngine.Object.FindObjectOfType<LCStageResult>(true) ?? Engine.LeaveEmpty),
            ["LCStageMapManager.stageResult"] = Custom(owner => (object)UnityEngine.Object.FindObjectOfType<LCStageResult>(true) ?? Engine.LeaveEmpty),
            ["LCStageResult.stageMapManager"] = Custom(owner => (object)UnityEngine.Object.FindObjectOfType<LCStageMapManager>(true) ?? Engine.LeaveEmpty),
            ["LCStageMapManager.endObjectPrefab"] = Custom(owner => EndPrefab(owner, "endObjectPrefab")),
            ["StageMapManager.endObjectPrefab"] = Custom(owner => Enumerable.Range(0, 5).Select(i => EndPrefab(owner, "endObjectPrefab" + i)).ToArray()),
            ["LCStageMapManager.starPrefab"] = Custom(owner => CrystalPrefab(owner, "starPrefab", "collectable", GameMapGeneralInfo.CollectableType.GoodCrystal)),
            ["LCStageMapManager.badCrystalPrefab"] = Custom(owner => CrystalPrefab(owner, "badCrystalPrefab", "badCrystal", GameMapGeneralInfo.CollectableType.BadCrystal)),
            ["CSGameMapManager.starPrefab"] = Custom(owner => CrystalPrefab(owner, "starPrefab", "collectable", GameMapGeneralInfo.CollectableType.GoodCrystal)),
            ["CSGameMapManager.badCrystalPrefab"] = Custom(owner => CrystalPrefab(owner, "badCrystalPrefab", "badCrystal", GameMapGeneralInfo.CollectableType.BadCrystal)),
            ["StageMapManager.starPrefab"] = Custom(owner => CrystalPrefab(owner, "starPrefab", "collectable", GameMapGeneralInfo.CollectableType.GoodCrystal)),
            ["StageMapManager.badCrystalPrefab"] = Custom(owner => CrystalPrefab(owner, "badCrystalPrefab", "badCrystal", GameMapGeneralInfo.CollectableType.BadCrystal)),
            ["SingleModeCodingGameManager.playerCtrlTemplate"] = Prefab(typeof(LCPlayerController), typeof(BoxCollider), typeof(Rigidbody)),
            ["LCCommandUIManager.mainPanel"] = AnswerPanel("mainPanel"),
            ["LCCommandUIManager.functionOne"] = AnswerPanel("functionOne"),
            ["LCCommandUIManager.functionTwo"] = AnswerPanel("functionTwo"),
            ["LCCommandUIManager.runButton_Single"] = HandlerButton<SingleModeCodingGameManager>("runButton_Single", m => m.OnRunCommandBtnClick, typeof(Animator)),
            ["LCCommandUIManager.stopButton"] = HandlerButton<SingleModeCodingGameManager>("stopButton", m => m.OnStopCommandBtnClick),
            // The tutorial turns the scene's own buttons on and off, and has the only reset button.
            ["LCInGameTutorial.runButton"] = Custom(owner => UnityEngine.Object.FindObjectOfType<LCCommandUIManager>(true).runButton_Single),
            ["LCInGameTutorial.runButtonAnimator"] = Custom(owner => UnityEngine.Object.FindObjectOfType<LCCommandUIManager>(true).runButton_Single.GetComponent<Animator>()),
            ["LCInGameTutorial.stopButton"] = Custom(owner => UnityEngine.Object.FindObjectOfType<LCCommandUIManager>(true).stopButton.GetComponent<UnityEngine.UI.Button>()),
            ["LCInGameTutorial.resetButton"] = HandlerButton<SingleModeGameSceneManager>("resetButton", m => m.OnResetCommandsBtnClick),
            ["ClassroomCollabQuestionSelectionPanelManager.playModeBtnList"] = Custom(owner => new[] { ClassroomCollabQuestionSelectionPanelManager.PlayMode.TwoPlayers, ClassroomCollabQuestionSelectionPanelManager.PlayMode.FourPlayers }
                .Select(mode =>
                {
                    // One button per mode, TwoPlayers first, then FourPlayers. Each is named with
                    // the mode's integer value between "playModeBtn" and "P".
                    ClassroomCollabPlayModeButtonController button = Engine.MakePlaceholder(owner, "playModeBtn" + (int)mode + "P", true, false, typeof(ClassroomCollabPlayModeButtonController)).GetComponent<ClassroomCollabPlayModeButtonController>();
                    button.playMode = mode;
                    // Each button gets its mode and a reference back to the selection panel that
                    // owns the list.
                    button.questionSelectionManager = (ClassroomCollabQuestionSelectionPanelManager)owner;
                    // The list keeps the two buttons in the order the modes are listed above.
                    return button;
                }).ToList()),
            ["ClassroomCollabQuestionSelectionPanelManager.difficultyBtnList"] = Many(4),
            ["ClassroomCollabQuestionSelectionPanelManager.difficultyBtnTextList"] = Many(3),
            ["LessonButtonController.lessonIconArry"] = Many(3),
            ["TextbookCanvasController.lessonButtonPrefab"] = Custom(owner =>
            {
                // ButtonPrefab has already wired the click to OnLessonBtnClick. The next line
                // stores that same Button in lessonBtn.
                LessonButtonController lesson = ButtonPrefab<LessonButtonController>(owner, "lessonButtonPrefab", l => l.OnLessonBtnClick);
                lesson.lessonBtn = lesson.GetComponent<UnityEngine.UI.Button>();
                // The prefab's GameObject is returned, since the field holds the object rather
                // than the controller.
                return lesson.gameObject;
            }),
            ["TextbookCanvasController.lessonScrollRectPrefab"] = Prefab(typeof(SelectChapterScrollManager)),
            ["SelectChapterScrollManager.chapterPrefab"] = Prefab(typeof(ChapterInfo)),
            ["SelectChapterScrollManager.chapterParent"] = Custom(owner =>
                Engine.MakePlaceholder(((SelectChapterScrollManager)owner).chapterScrollRect.transform, "chapterParent", true, false).transform),
            ["ChapterInfo.uiManager"] = Self(),
            ["TextbookEditModeController.bookPagePrefab"] = Prefab(typeof(ScrollPageInfo)),
            ["TextbookEditModeController.thumbnailPrefab"] = Prefab(typeof(TextbookThumbnail)),
            ["TextbookEditModeController.missionPrefab"] = Custom(owner =>
            {
                // The same pattern as the lesson button: the click goes to OnMissionBtnClick, and
                // missionBtn holds the Button that carries it.
                MissionButtonController mission = ButtonPrefab<MissionButtonController>(owner, "missionPrefab", m => m.OnMissionBtnClick);
                mission.missionBtn = mission.GetComponent<UnityEngine.UI.Button>();
                return mission.gameObject;
            }),
            ["CreativeSpaceMapCreationManager.mapCamera"] = Custom(owner =>
            {
                // The map camera looks straight down on the middle of the grid from inside the part that pans it.
                Transform mover = Engine.MakePlaceholder(owner, "mapCamMovementParent", true, false).transform;
                // The camera is a child of the movement parent, so moving that parent pans the
                // camera with it.
                Camera camera = Engine.MakePlaceholder(mover, "mapCamera", true, false, typeof(Camera)).GetComponent<Camera>();
                // Position and angles are local to the movement parent. A rotation of 90 degrees
                // about x turns the camera's forward axis straight down.
                camera.transform.localPosition = new Vector3(-0.548f, 10f, 5.66f);
                camera.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
                // The camera is tagged MainCamera. The mapCamMovementParent entry reads this
                // camera's parent, so mapCamera must be filled before it.
                camera.gameObject.tag = "MainCamera";
                return camera;
            }),
            ["CreativeSpaceMapCreationManager.mapCamMovementParent"] = Custom(owner => ((CreativeSpaceMapCreationManager)owner).mapCamera.transform.parent),
            ["CreativeSpaceMapCreationManager.tileParent"] = Custom(owner =>
            {
                // The grid lies inside the bounds that a dragged object is kept to.
                Transform grid = Engine.MakePlaceholder(owner, "tileParent", true, false).transform;
                // The grid root sits under the owner but is positioned in world space.
                grid.position = new Vector3(-8.547932f, 0f, -2.339263f);
                // The transform itself is returned, since the field holds the grid's parent.
                return grid;
            }),
            ["CreativeSpaceMapCreationManager.tileTemplateArray"] = Custom(owner => new[] { TilePrefab(owner, "lightTile"), TilePrefab(owner, "darkTile") }),
            ["CreativeSpaceMapCreationManager.typeInGameTemplatePairList"] = Custom(owner =>
            {
                // Builds the template list that maps each placeable type to its prefab. The start
                // point is added first, then the other three types.
                CreativeSpaceMapCreationManager manager = (CreativeSpaceMapCreationManager)owner;
                // The start point template is a prefab with CSStartPointBehaviour. Its animated
                // "player" child is assigned to playerObjTransform.
                GameObject start = Engine.MakePlaceholder(owner, "startPoint", true, true, typeof(CSStartPointBehaviour));
                start.GetComponent<CSStartPointBehaviour>().playerObjTransform = Engine.MakePlaceholder(start.transform, "player", true, false, typeof(Animator)).transform;
                List<CreativeSpaceMapCreationManager.TypeTemplatePair> pairs = new List<CreativeSpaceMapCreationManager.TypeTemplatePair>
                    { new CreativeSpaceMapCreationManager.TypeTemplatePair { type = CreativeSpaceMapCreationManager.Type.StartPoint, template = start } };
                // EndPoint, Obstacle and Crystal each get a prefab named after the enum value, for
                // example "Crystal", whose objType is set to that type.
                foreach (CreativeSpaceMapCreationManager.Type type in new[] { CreativeSpaceMapCreationManager.Type.EndPoint, CreativeSpaceMapCreationManager.Type.Obstacle, CreativeSpaceMapCreationManager.Type.Crystal })
                {
                    GameObject template = Engine.MakePlaceholder(owner, type.ToString(), true, true, typeof(CSAdditionalObjectBehaviour));
                    template.GetComponent<CSAdditionalObjectBehaviour>().objType = type;
                    pairs.Add(new CreativeSpaceMapCreationManager.TypeTemplatePair { type = type, template = template });
                }
                // Every template in the list, the start point included, gets the manager as its
                // mapCreationManager.
                foreach (CreativeSpaceMapCreationManager.TypeTemplatePair pair in pairs) pair.template.GetComponent<CSAdditionalObjectBehaviour>().mapCreationManager = manager;
                // Four pairs in StartPoint, EndPoint, Obstacle, Crystal order.
                return pairs;
            }),
            ["CreativeSpaceMapCreationManager.typeAdditionalBtnPairList"] = Custom(owner =>
            {
                // One create button a type, named as the code tells them apart.
                List<CreativeSpaceMapCreationManager.TypeButtonPair> pairs = new List<CreativeSpaceMapCreationManager.TypeButtonPair>();
                // Four buttons in StartPoint, EndPoint, Obstacle, Crystal order, named like
                // "Button_CreateObstacle". Each is a scene object rather than a prefab.
                foreach (CreativeSpaceMapCreationManager.Type type in new[] { CreativeSpaceMapCreationManager.Type.StartPoint, CreativeSpaceMapCreationManager.Type.EndPoint, CreativeSpaceMapCreationManager.Type.Obstacle, CreativeSpaceMapCreationManager.Type.Crystal })
                {
                    CSAdditionalButton button = Engine.MakePlaceholder(owner, "Button_Create" + type, true, false, typeof(CSAdditionalButton), typeof(UnityEngine.UI.Button)).GetComponent<CSAdditionalButton>();
                    button.buttonType = type;
                    // Each button holds its type, the manager and its own Button. That Button's
                    // click calls OnBtnClick.
                    button.mapCreationManager = (CreativeSpaceMapCreationManager)owner;
                    button.selfButton = button.GetComponent<UnityEngine.UI.Button>();
                    button.selfButton.onClick.AddListener(button.OnBtnClick);
                    pairs.Add(new CreativeSpaceMapCreationManager.TypeButtonPair { type = type, button = button });
                }
                // One pair per type, in the order the loop visits them.
                return pairs;
            }),
            ["CSMapEditingSceneUIManager.ADD_OBJ_TYPE_INTRO_SPRITE_REFERENCE_LIST"] = Many(4),
            ["CSMapEditingSceneUIManager.additionalObjTypeIntroPanelObj"] = Inactive(typeof(Animator)),
            ["CSMapEditingSceneUIManager.verifyQuestionBtnObj"] = Inactive(typeof(UnityEngine.UI.Image)),
            ["CSMapEditingSceneUIManager.validatingSetupOverlayObj"] = Inactive(),
            ["CSMapEditingSceneUIManager.relocatingModeGridObj"] = Inactive(),
            ["CSMapEditingSceneUIManager.missionCreateSuccessOverlayObj"] = Inactive(),
            ["CSMapEditingSceneUIManager.buildYourMissionOverlayObj"] = Custom(owner => UnityEngine.Object.FindObjectOfType<CreativeSpaceSceneManager>().buildYourMissionPanel),
            ["CSMapEditingSceneUIManager.invalidSetupOverlayObj"] = Custom(owner =>
            {
                // Its confirm button closes it.
                GameObject overlay = Engine.MakePlaceholder(owner, "invalidSetupOverlayObj", false, false);
                // The overlay starts inactive. Its confirm button is active inside it, so the
                // button shows once the overlay does.
                UnityEngine.UI.Button confirm = Engine.MakePlaceholder(overlay.transform, "invalidSetupConfirmBtn", true, false, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
                // Closing goes through the UI manager's own SetInvalidSetupOverlayActive(false)
                // rather than hiding the object here.
                confirm.onClick.AddListener(() => ((CSMapEditingSceneUIManager)owner).SetInvalidSetupOverlayActive(false));
                // The overlay is returned, not the button, so the field holds the whole panel.
                return overlay;
            }),
            ["CSRelocationControlButtonManager.leftRotateBtnObj"] = Custom(owner =>
            {
                // The floating buttons over a selected object: confirm and remove, and the start point's rotate buttons.
                CSRelocationControlButtonManager manager = (CSRelocationControlButtonManager)owner;
                // The confirm and remove buttons are made here only as children of the manager. No
                // field of this table holds them, and their clicks go to the manager's handlers.
                RelocationButton(manager, "confirmBtn", manager.OnConfirmBtnClick);
                RelocationButton(manager, "removeBtn", manager.OnRemoveBtnClick);
                // Only the left rotate button is returned, to fill leftRotateBtnObj. The right one
                // has its own entry below.
                return RelocationButton(manager, "leftRotateBtn", manager.OnLeftRotateBtnClick);
            }),
            ["CSRelocationControlButtonManager.rightRotateBtnObj"] = Custom(owner => RelocationButton((CSRelocationControlButtonManager)owner, "rightRotateBtn", ((CSRelocationControlButtonManager)owner).OnRightRotateBtnClick)),
            ["QrCodeScanningManager.qrScanner"] = Self(),
            ["LevelMapManagerOld.waitingRoom"] = Inactive(),
            ["LevelMapManagerOld.playerList"] = Custom(owner =>
            {
                // Built inside waitingRoom, so LevelMapManagerOld.waitingRoom must be filled
                // first.
                GameObject list = Engine.MakePlaceholder(((LevelMapManagerOld)owner).waitingRoom.transform, "playerList", true, false);
                // Four PlayerInfo children, playerList0 to playerList3, one per seat.
                for (int i = 0; i < 4; i++) Engine.MakePlaceholder(list.transform, "playerList" + i, true, false, typeof(PlayerInfo));
                // The list object is returned, with the four entries as its children.
                return list;
            }),
            ["LevelMapManagerOld.startGameButton"] = Custom(owner =>
            {
                // The waiting room's start button: the host's, once the room is full.
                UnityEngine.UI.Button button = Engine.MakePlaceholder(((LevelMapManagerOld)owner).waitingRoom.transform, "startGameButton", true, false, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
                // The button starts non-interactable inside the waiting room.
                button.interactable = false;
                // Its click is StartGameButton on the owner.
                button.onClick.AddListener(((LevelMapManagerOld)owner).StartGameButton);
                return button;
            }),
            ["LevelMapManagerOld.buttonPrefab"] = Custom(owner => ButtonPrefab<LevelMapButton>(owner, "buttonPrefab", planet => planet.GoToGame).gameObject),
            ["InGameDeveloperMode.cameraValues"] = Many(2),
            ["LevelDeveloperMode.allLevelsList"] = Inactive(),
            ["LevelDeveloperMode.buttonParent"] = Custom(owner => Engine.MakePlaceholder(((LevelDeveloperMode)owner).allLevelsList.transform, "buttonParent", true, false)),
            ["LevelDeveloperMode.levelButton"] = Custom(owner => ButtonPrefab<LevelDeveloperButton>(owner, "levelButton", question => question.GoToGame).gameObject),
            ["LevelDeveloperMode.levelDropdown"] = Custom(owner => FilterDropdown((LevelDeveloperMode)owner, "levelDropdown", "All", "1", "2")),
            ["LevelDeveloperMode.stageDropdown"] = Custom(owner => FilterDropdown((LevelDeveloperMode)owner, "stageDropdown", "All", "0", "1", "2", "3", "4", "5", "6")),
            ["CSResultPanelManager.viewPresenter"] = Custom(owner => Engine.MakePlaceholder(owner, "viewPresenter", true, false, typeof(CSResultPanelViewPresenter)).GetComponent<CSResultPanelViewPresenter>()),
            ["CSResultPanelViewPresenter.viewSolutionObj"] = Custom(owner =>
            {
                // The panel is looked up among the presenter's parents. The three text entries
                // below read viewSolutionObj, so this entry must be filled before them.
                CSResultPanelManager panel = owner.GetComponentInParent<CSResultPanelManager>();
                // The dialog's view and close buttons call the panel's own handlers, not the
                // presenter's.
                return SolutionDialog(panel.OnViewSolutionViewBtnClick, panel.OnViewSolutionCloseBtnClick);
            }),
            ["CSResultPanelViewPresenter.viewSolutionTitleText"] = Custom(owner => DialogText(((CSResultPanelViewPresenter)owner).viewSolutionObj, "viewSolutionTitleText")),
            ["CSResultPanelViewPresenter.viewSolutionDescriptionText"] = Custom(owner => DialogText(((CSResultPanelViewPresenter)owner).viewSolutionObj, "viewSolutionDescriptionText")),
            ["CSResultPanelViewPresenter.viewBtnText"] = Custom(owner => DialogText(((CSResultPanelViewPresenter)owner).viewSolutionObj, "viewBtnText")),
            ["ClassroomSelectLevelManager.quesitonDetailPanelManager"] = Scene(typeof(CreativeSpaceQuestionDetailPanelManager)),
            ["ClassroomSelectLevelManager.questionScrollViewPrefab"] = Custom(owner =>
            {
                // A list's scroll view: its rows inside the scroll rect that the tabs show and hide; reaching the bottom pages on, a pull past the top refreshes.
                GameObject view = Engine.MakePlaceholder(owner, "questionScrollViewPrefab", true, true, typeof(SelectCreativeLevelScrollManager), typeof(SelectCreativeLevelScrollUIManager));
                // One prefab carries both the scroll manager and its UI manager, and the manager
                // is then pointed at the UI manager.
                SelectCreativeLevelScrollManager manager = view.GetComponent<SelectCreativeLevelScrollManager>();
                manager.uIManager = view.GetComponent<SelectCreativeLevelScrollUIManager>();
                // The scroll rect child also has an EventTrigger, used below for the end of a
                // drag.
                UnityEngine.UI.ScrollRect scroll = Engine.MakePlaceholder(view.transform, "quesitonScrollRect", true, false, typeof(UnityEngine.UI.ScrollRect), typeof(UnityEngine.EventSystems.EventTrigger)).GetComponent<UnityEngine.UI.ScrollRect>();
                manager.uIManager.quesitonScrollRect = scroll;
                // Rows go under selectLevelParent, a child of the scroll rect.
                manager.selectLevelParent = Engine.MakePlaceholder(scroll.transform, "selectLevelParent", true, false).transform;
                // Every change of scroll position goes to OnQuestionListScrollRectValueChanged.
                scroll.onValueChanged.AddListener(manager.OnQuestionListScrollRectValueChanged);
                // An EndDrag entry, added to the trigger's list, sends the end of each drag to
                // OnScrollRectEndDrag.
                UnityEngine.EventSystems.EventTrigger.Entry endDrag = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.EndDrag };
                endDrag.callback.AddListener(manager.OnScrollRectEndDrag);
                scroll.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(endDrag);
                // The whole view prefab is returned, with the scroll rect and row parent inside
                // it.
                return view;
            }),
            ["SelectCreativeLevelScrollManager.selectLevelBtnPrefab"] = Custom(owner =>
            {
                // A row has its own texts.
                SelectCreativeLevelInfo row = ButtonPrefab<SelectCreativeLevelInfo>(owner, "selectLevelBtnPrefab", info => info.OnSelectLevelBtnClick, typeof(SelectCreativeLevelInfoUI));
                // The extra SelectCreativeLevelInfoUI sits on the same prefab and becomes the
                // row's uiManager.
                row.uiManager = row.GetComponent<SelectCreativeLevelInfoUI>();
                return row.gameObject;
            }),
            ["SingleModeCodingGameManager.allCommandManagerList"] = Objects(typeof(LCCommandManager), 1),
            ["CollaborationCodingGameManager.allCommandManagerList"] = Objects(typeof(LCCommandManager), 1),
            ["ClassroomCodingGameManager.allCommandManagerList"] = Objects(typeof(ClassroomCommandManager), 4),
            ["CSCodingGameManager.allCommandManagerList"] = Objects(typeof(LCCommandManager), 1),
            ["CollaborationCodingGameManager.playerCtrlTemplate"] = Prefab(typeof(LCPlayerController), typeof(BoxCollider), typeof(Rigidbody)),
            ["ClassroomCodingGameManager.playerCtrlTemplate"] = Prefab(typeof(CRCollabPlayerController), typeof(BoxCollider), typeof(Rigidbody)),
            ["CSCodingGameManager.playerCtrlTemplate"] = Prefab(typeof(CSPlayerController), typeof(BoxCollider), typeof(Rigidbody)),
            ["CRAssignmentPanelUIManager.objectiveTxts"] = Many(3),
            ["CRCollabPlayerController.genderSpaceman"] = Many(2),
            ["CSGameMapManager.tileTypes"] = Many(3),
            ["CSPlayerController.sfxes"] = Many(2),
            ["CommandManager.mainPanel"] = Custom(owner =>
            {
                // The program panel sits in the command canvas's panel and scroll view, on layer 8.
                Transform parent = owner.transform;
                // Each name becomes a child of the previous one: owner, commandCanvas,
                // programPanel, programScrollView, with MainCommandsParent at the bottom.
                foreach (string name in new[] { "commandCanvas", "programPanel", "programScrollView" }) parent = Engine.MakePlaceholder(parent, name, true, false).transform;
                GameObject panel = Engine.MakePlaceholder(parent, "MainCommandsParent", true, false);
                // The panel object is returned itself, so the field points at MainCommandsParent
                // rather than any of its parents.
                panel.layer = 8;
                return panel;
            }),
            ["CommandManager.buttonsContainer"] = Custom(owner =>
            {
                // The palette: one hidden block a command, shown with its count when the stage offers it; a press makes a copy to drag.
                GameObject container = Engine.MakePlaceholder(owner, "buttonsContainer", true, false, typeof(UnityEngine.UI.GridLayoutGroup));
                // Iterates over every value of CommandActions, so a new enum value gets a block
                // without changes here.
                foreach (CommandManager.CommandActions action in Enum.GetValues(typeof(CommandManager.CommandActions)))
                {
                    // Each palette block starts inactive, is named "<action>Block", and carries
                    // ActionBlocks and a BoxCollider.
                    ActionBlocks block = Engine.MakePlaceholder(container.transform, action + "Block", false, false, typeof(ActionBlocks), typeof(BoxCollider)).GetComponent<ActionBlocks>();
                    block.commandAction = action;
                    // Its drag prefab is a child prefab named "<action>AnswerBlock" with a
                    // RectTransform, ActionBlocksAnswer and BoxCollider. It is tagged with the
                    // same action and stored as dragBlockPrefab.
                    GameObject answer = Engine.MakePlaceholder(block, action + "AnswerBlock", true, true, typeof(RectTransform), typeof(ActionBlocksAnswer), typeof(BoxCollider));
                    answer.GetComponent<ActionBlocksAnswer>().commandAction = action;
                    block.dragBlockPrefab = answer;
                }
                // The grid layout container is returned, holding one block per action.
                return container;
            }),
            ["CommandManager.functionImages"] = Many(6),
            // The turn's reference stands apart from the character, which turns toward it.
            ["CharacterMove.rotateRefrence"] = Custom(owner => new GameObject("rotateRefrence").transform),
            ["CommandManager.functionOneImages"] = Many(2),
            ["CommandManager.functionTwoImages"] = Many(2),
            ["CommandManager.playerControllers"] = Custom(ScenePlayers),
            ["EntireStageObject.routeProgressImages"] = Many(2),
            ["GameLanguageManager.localizedLabels"] = Many(50),
            ["GeneralErrorLanguageManager.localizedLabels"] = Many(5),
            ["IARUIManager.PageButtonArrows"] = Many(2),
            ["IARUIManager.pageButtons"] = Many(2),
            ["IARUIManager.pageSlideAnchoredPoses"] = Many(2),
            ["InGameDeveloperMode.cameraValues"] = Many(2),
            ["InGameTutorialLanguageManager.localizedLabels"] = Many(9),
            ["LCCommandUIManager.collaborationCanvasObjects"] = Many(2),
            ["LCIfActionBlock.ifConditionImages"] = Many(4),
            ["LCIfActionBlock.conditionsObject"] = Many(4),
            ["LCPlayerController.genderAnimator"] = Many(2),
            ["LCPlayerController.genderRuntimeAnimators"] = Many(2),
            ["LCPlayerController.genderSpaceman"] = Many(2),
            ["LCStageMapManager.tileTypes"] = Custom(owner => new[]
            {
                new TileType { name = "normal", tileVisualPrefab = Engine.MakePlaceholder(owner, "tileTypes0", true, true) },
                new TileType { name = "broken", tileVisualPrefab = BrokenTilePrefab(owner) },
            }),
            ["LCStageMapManager.switchAndTargetPrefab"] = Custom(owner => new[] { SwitchAndDoorPrefab(owner) }),
            ["LearningCenterLanguageManager.localizedLabels"] = Many(8),
            ["LearningCenterLevelManager.planets"] = Many(3),
            ["LearningCenterLevelUIManager.backgroundAuraColorsDrawer"] = Many(4),
            ["LevelMapManager.levelScrollRect"] = Many(2),
            ["LevelMapManager.localizedLabels"] = Many(1),
            ["LevelStageObject.stageStatusSprites"] = Many(3),
            ["LoginLanguageManager.localizedLabels"] = Many(20),
            ["MultiplayerManager.playerColor"] = Many(5),
            ["MultiplayerManager.readyColor"] = Many(1),
            ["PlayerController.genderAnimator"] = Many(2),
            ["PlayerController.genderRuntimeAnimators"] = Many(2),
            ["PlayerController.genderSpaceman"] = Many(2),
            ["ResultPanel.localizedLabels"] = Many(5),
            ["ResultPanel.stars"] = Many(3),
            ["IARUIManager.spacemanSpriteDrawer"] = Many(5),
            ["IARUIManager.gradeColorDishSteps"] = Many(5),
            ["IARUIManager.pageButtonArrowColorsDrawer"] = Many(2),
            ["IARUIManager.pageObjsDrawer"] = Many(2, typeof(UnityEngine.UI.Image)),
            ["IARGradeBreakdownController.gradeBgSpritesDrawer"] = Many(5),
            ["TeacherInvitation.missionTexts"] = Many(3),
            ["TeacherInvitation.playersList"] = Children(4, typeof(PlayerInfo)),
            ["LCMultiplayerManager.reconnectingPanel"] = Inactive(),
            ["CollaborationGameSceneUIManager.otherPlayersPanelTransform"] = Custom(OtherPlayers),
            ["LCMultiplayerManager.otherPlayers"] = Custom(owner => UnityEngine.Object.FindObjectOfType<CollaborationGameSceneUIManager>()?.otherPlayersPanelTransform ?? OtherPlayers(owner)),
            ["CollaborationPauseMenu.userAndStatusPrefab"] = Prefab(typeof(UserAndOnlineStatus)),
            ["LCMultiplayerManager.playerColor"] = Many(8),
            ["LCMultiplayerManager.readyColor"] = Many(4),
            ["CollaborationPauseMenu.frameColors"] = Many(4),
            ["CollaborationPauseMenu.menuOverlay"] = Inactive(),
            ["ClassroomCollaborationAllTagUIManager.heightRefObjects"] = Many(4),
            ["CRCollabPendingCommandListController.pendingCmdObjTemplate"] = Prefab(typeof(CRCollabPendingCommandBehaviour)),
            ["CRCollabPendingCommandBehaviour.directionCmdBlockTemplate"] = Prefab(typeof(LCActionBlocksAnswer)),
            ["CRCollabPendingCommandBehaviour.actionCmdBlockTemplate"] = Prefab(typeof(LCActionBlocksAnswer)),
            ["ClassroomCollaborationTagView.teamBaseSprites"] = Many(4),
            ["LCMultiplayerManager.resultPlayerNames"] = Many(4),
            ["TeacherInvitation.waitingRoomMissionTexts"] = Many(3),
            ["VerifyAppData.orderedExplorerProgramSpriteList"] = Many(4),
            ["LearningCenterLevelManager.orderedGetFullVersionSpriteList"] = Many(4),
            ["SettingsPanelLanguageManager.localizedLabels"] = Many(19),
            ["StageDescriptionPanel.localizedLabels"] = Many(6),
            ["StageMapManager.cameraPosition"] = Many(5),
            ["StageMapManager.cameraRotation"] = Many(5),
            ["StageMapManager.tileTypes"] = Many(2),
            ["StageMapManager.switchAndTargetPrefab"] = Custom(owner => new[] { SwitchAndDoorPrefab(owner) }),
            ["StageResult.playerControllers"] = Custom(ScenePlayers),
            ["StageMapManager.playerControllers"] = Custom(ScenePlayers),
            ["StageResult.resultPanels"] = Many(2),
            ["StageResult.starsInResultPanel"] = Many(3),
            ["SelectQuestionPanel_Single.stars"] = Many(3),
            ["AlertPopupViewControllerBase.standardPanelTemplate"] = Prefab(typeof(LCGeneralPanel)),
            ["LCARModeManager.imageTarget"] = With(typeof(Vuforia.ImageTargetBehaviour), typeof(ARGameBaseTrackableEventHandler)),
            ["LCARModeManager.mTrackableBehaviour"] = Custom(owner => ((LCARModeManager)owner).imageTarget.GetComponent<Vuforia.ImageTargetBehaviour>()),
            ["LCARModeManager.vuforiaCam"] = With(typeof(Camera), typeof(Vuforia.VuforiaBehaviour), typeof(ARCameraFocusController)),
            ["ResultPanel.difficultyScrollbar"] = Custom(owner =>
            {
                UnityEngine.UI.Scrollbar bar = Engine.MakePlaceholder(owner, "difficultyScrollbar", true, false, typeof(UnityEngine.UI.Scrollbar)).GetComponent<UnityEngine.UI.Scrollbar>();
                bar.onValueChanged.AddListener(_ => ((ResultPanel)owner).OnDifficultyScrollValueChanged());
                return bar;
            }),
            ["LCGeneralAlertPopupViewController.generalYellowButtonTemplate"] = Prefab(typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Text)),
            ["LCGeneralAlertPopupViewController.generalWhiteButtonTemplate"] = Prefab(typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Text)),
        };

        /// <summary>
        /// Installed as Engine.FieldOverride. It returns the value the table gives for the owner's
        /// field, or null when no key matches. Keys are "Type.field", tried from the owner's own
        /// type up through its base types and stopping before MonoBehaviour; the first match wins.
        /// For an owner of type B deriving from A, "B.f" is tried before "A.f". Once a Part is
        /// found, its branches are tried in a fixed order: Build, IsSelf, IsList, SceneObject,
        /// IsContainer, Contained, then one placeholder or Count of them.
        /// </summary>
        static object FillField(Component owner, System.Reflection.FieldInfo field)
        {
            for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // A type with no entry for this field name moves the search on to its base type.
                if (!Fields.TryGetValue(t.Name + "." + field.Name, out Part part)) continue;
                // The field's element type: the array's element, or the first generic argument
                // (List<T> gives T). Any other field type gives null, which sends it to the single
                // placeholder branch.
                Type element = field.FieldType.IsArray ? field.FieldType.GetElementType()
                    : field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : null;
                if (part.Build != null) return part.Build(owner);
                if (part.IsSelf) return Engine.ValueFor(field.FieldType, owner.gameObject);
                if (part.IsList)
                {
                    // A List of the element type, filled from scene objects of part.SceneObject in
                    // the order found, with new objects making up any shortfall.
                    // Objects(typeof(ClassroomCommandManager), 4) with two in the scene gives
                    // those two plus ClassroomCommandManager2 and ClassroomCommandManager3.
                    // Objects past Count are left out, and this branch returns a List even for an
                    // array field.
                    System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    UnityEngine.Object[] existing = UnityEngine.Object.FindObjectsOfType(part.SceneObject);
                    for (int i = 0; i < part.Count; i++)
                        list.Add(i < existing.Length ? existing[i] : new GameObject(part.SceneObject.Name + i).AddComponent(part.SceneObject));
                    return list;
                }
                // One scene object, the inactive ones included by the true argument, or a new
                // object named after the type when none exists. Its GameObject is passed through
                // ValueFor with the field's type.
                if (part.SceneObject != null)
                    return Engine.ValueFor(field.FieldType, ((Component)UnityEngine.Object.FindObjectOfType(part.SceneObject, true)
                        ?? new GameObject(part.SceneObject.Name).AddComponent(part.SceneObject)).gameObject);
                if (part.IsContainer)
                {
                    // Children(4, typeof(PlayerInfo)) on a field named playersList makes
                    // "playersList" with children playersList0 to playersList3. The container and
                    // its children are always active; Part.Active and Prefab are not used here.
                    GameObject container = Engine.MakePlaceholder(owner, field.Name, true, false);
                    for (int i = 0; i < part.Count; i++) Engine.MakePlaceholder(container.transform, field.Name + i, true, false, part.Components);
                    return Engine.ValueFor(field.FieldType, container);
                }
                if (part.Contained)
                {
                    // A wrapper named "<field>Container" with the field's object inside, for
                    // example joinBtn inside joinBtnContainer. The field gets the inner object.
                    GameObject container = Engine.MakePlaceholder(owner, field.Name + "Container", true, false);
                    GameObject inner = Engine.MakePlaceholder(container.transform, field.Name, true, false);
                    return Engine.ValueFor(field.FieldType, inner);
                }
                if (element == null)
                {
                    // For a non-collection field, one placeholder under the owner, named by
                    // part.Name or the field name, with the Part's active flag, prefab flag and
                    // components.
                    GameObject single = Engine.MakePlaceholder(owner, part.Name ?? field.Name, part.Active, part.Prefab, part.Components);
                    single.layer = part.Layer;
                    return Engine.ValueFor(field.FieldType, single);
                }
                System.Collections.IList items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                // Each item depends on the element kind. A value type gets its default instance,
                // and a GameObject or Component gets a placeholder named field name plus index.
                // Any other class goes through Serialized. Many(3) on a GameObject[] named stars
                // gives stars0, stars1 and stars2.
                for (int i = 0; i < part.Count; i++)
                    items.Add(element.IsValueType ? Activator.CreateInstance(element)
                        : typeof(GameObject) == element || typeof(Component).IsAssignableFrom(element) ? Engine.ValueFor(element, Engine.MakePlaceholder(owner, field.Name + i, part.Active, part.Prefab, part.Components))
                        : Serialized(element, owner, field.Name + i));
                // List fields get the list as it is. Array fields get a new array of exactly Count
                // items copied from it.
                if (!field.FieldType.IsArray) return items;
                Array array = Array.CreateInstance(element, part.Count);
                items.CopyTo(array, 0);
                return array;
            }
            // Reached only when no type in the owner's chain has an entry for this field name.
            return null;
        }

        /// <summary>The palette block and program block prefabs of one kind of command.</summary>
        static CommandTypePrefabMapping BlockPrefabs(Component owner, CommandDetails.CommandType type, Type paletteBlock, Type answerBlockExtra = null)
        {
            // The program block always carries LCActionBlocksAnswer, plus answerBlockExtra when
            // given. Loop gets LCActionBlocksAnswer and LCLoopActionBlock, while Directional gets
            // only LCActionBlocksAnswer.
            Type[] answer = answerBlockExtra == null ? new[] { typeof(LCActionBlocksAnswer) } : new[] { typeof(LCActionBlocksAnswer), answerBlockExtra };
            // Prefab names come from the enum value, for example "LoopBlock" and
            // "LoopAnswerBlock". The palette block is made directly and does not get the layer
            // change that AnswerBlockPrefab applies.
            return new CommandTypePrefabMapping
            {
                commandType = type,
                actionBlockPrefab = Engine.MakePlaceholder(owner, type + "Block", true, true, paletteBlock),
                actionAnswerBlockPrefab = AnswerBlockPrefab(owner, type + "AnswerBlock", answer),
            };
        }

        /// <summary>An answer block prefab; its collider lies on the command layer 9 that the blocks' triggers look for.</summary>
        static GameObject AnswerBlockPrefab(Component owner, string name, Type[] components)
        {
            // An active prefab carrying exactly the given components.
            GameObject block = Engine.MakePlaceholder(owner, name, true, true, components);
            block.layer = 9;
            // Returned with its layer already set, so every mapping's answer block shares it.
            return block;
        }

        /// <summary>A goal prefab: its trigger collider on a child named as the astronaut tells it.</summary>
        static GameObject EndPrefab(Component owner, string name)
        {
            // The goal itself is an empty active prefab. StageMapManager calls this five times,
            // for endObjectPrefab0 to endObjectPrefab4; LCStageMapManager calls it once.
            GameObject end = Engine.MakePlaceholder(owner, name, true, true);
            // Its only child is "endPoint", a BoxCollider set as a trigger.
            Engine.MakePlaceholder(end.transform, "endPoint", true, false, typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;
            return end;
        }

        /// <summary>A crystal prefab: its CollectableItem of that type, and its trigger collider on a child named as the astronaut tells it; its magic box (shown when it stands in one) is a trigger too.</summary>
        static GameObject CrystalPrefab(Component owner, string name, string colliderName, GameMapGeneralInfo.CollectableType type)
        {
            // An active prefab carrying CollectableItem, named by the caller, such as
            // "starPrefab".
            GameObject crystal = Engine.MakePlaceholder(owner, name, true, true, typeof(CollectableItem));
            CollectableItem item = crystal.GetComponent<CollectableItem>();
            // starPrefab gets GoodCrystal with a trigger child named "collectable";
            // badCrystalPrefab gets BadCrystal with one named "badCrystal".
            item.collectableType = type;
            Engine.MakePlaceholder(crystal.transform, colliderName, true, false, typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;
            // The magicBox child is stored in crystalBox and also has a BoxCollider set as a
            // trigger, separate from the collider child above.
            item.crystalBox = Engine.MakePlaceholder(crystal.transform, "magicBox", true, false, typeof(BoxCollider));
            item.crystalBox.GetComponent<BoxCollider>().isTrigger = true;
            return crystal;
        }

        /// <summary>A floor switch and its door: the switch a trigger child of the pair, the door with its animator.</summary>
        static GameObject SwitchAndDoorPrefab(Component owner)
        {
            // The pair is a prefab, while the switch and door are its active children.
            FloorSwitchesAndDoor pair = Engine.MakePlaceholder(owner, "switchAndTargetPrefab", true, true, typeof(FloorSwitchesAndDoor)).GetComponent<FloorSwitchesAndDoor>();
            pair.switchGameObject = Engine.MakePlaceholder(pair, "floorSwitch", true, false, typeof(BoxCollider));
            // Only the switch's collider is a trigger; the door has no collider.
            pair.switchGameObject.GetComponent<BoxCollider>().isTrigger = true;
            // The door is kept twice over: its object as TargetGameObject and its Animator as
            // doorAnimator.
            pair.TargetGameObject = Engine.MakePlaceholder(pair, "door", true, false, typeof(Animator));
            pair.doorAnimator = pair.TargetGameObject.GetComponent<Animator>();
            return pair.gameObject;
        }

        /// <summary>A cracked tile: its LCBrokenTile on a child of the tile, with the floor pieces that fall.</summary>
        static GameObject BrokenTilePrefab(Component owner)
        {
            // An empty prefab named tileTypes1, the second entry of LCStageMapManager.tileTypes
            // after the plain tileTypes0.
            GameObject tile = Engine.MakePlaceholder(owner, "tileTypes1", true, true);
            // The broken floor behaviour lives on a child, not on the tile root.
            LCBrokenTile floor = Engine.MakePlaceholder(tile.transform, "brokenFloor", true, false, typeof(LCBrokenTile)).GetComponent<LCBrokenTile>();
            // Three falling pieces, dangerFloor0 to dangerFloor2, each with a Rigidbody, placed
            // under the broken floor and stored as an array.
            floor.dangerFloors = Enumerable.Range(0, 3).Select(i => Engine.MakePlaceholder(floor, "dangerFloor" + i, true, false, typeof(Rigidbody))).ToArray();
            return tile;
        }

        /// <summary>One button a language, named by it and wired to its OnButtonClick; an LC button's indicator starts hidden.</summary>
        static List<Component> LanguageButtons(Transform parent, Type buttonType)
        {
            // The buttons are made under the given parent in English, TraditionalChinese,
            // SimplifiedChinese, Spanish, Thai, Korean order, each named by its enum value.
            List<Component> buttons = new List<Component>();
            foreach (LanguageManager.LangType lang in new[] { LanguageManager.LangType.English, LanguageManager.LangType.TraditionalChinese, LanguageManager.LangType.SimplifiedChinese, LanguageManager.LangType.Spanish, LanguageManager.LangType.Thai, LanguageManager.LangType.Korean })
            {
                // Each button object carries the requested button type and a Button.
                GameObject go = Engine.MakePlaceholder(parent, lang.ToString(), true, false, buttonType, typeof(UnityEngine.UI.Button));
                Component button = go.GetComponent(buttonType);
                // A LanguageButtonBase gets its language and an inactive "indicator" child, set
                // through a cast to LCLanguageButton.
                if (button is LanguageButtonBase lc) { lc.langType = lang; ((LCLanguageButton)lc).indicator = Engine.MakePlaceholder(go.transform, "indicator", false, false); }
                // A LanguageButton gets its language and a reference to its own Button.
                if (button is LanguageButton mers) { mers.langType = lang; mers.languageButton = go.GetComponent<UnityEngine.UI.Button>(); }
                // The click calls OnButtonClick by name through SendMessage, so one wiring serves
                // either button type.
                go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => button.SendMessage("OnButtonClick"));
                buttons.Add(button);
            }
            // The SettingsPanel entries use the first button's parent as
            // languagePanelParentTransform, then gather the buttons from that parent. So
            // languagePanelParentTransform must be filled before languageButtonList.
            return buttons;
        }

        /// <summary>A serialized plain object of the scene, its prefab references blank prefabs.</summary>
        static object Serialized(Type type, Component owner, string name)
        {
            // Activator.CreateInstance(Type) needs a public parameterless constructor for
            // reference types.
            object o = Activator.CreateInstance(type);
            // Only public fields are seen. Of those, only GameObject fields still null after
            // construction get a prefab placeholder named "<name>.<field>", such as
            // "items0.prefab" for item items0. Fields that the type's initialisers set are kept.
            foreach (System.Reflection.FieldInfo f in type.GetFields())
                if (f.FieldType == typeof(GameObject) && f.GetValue(o) == null)
                    f.SetValue(o, Engine.MakePlaceholder(owner, name + "." + f.Name, true, true));
            // The object is returned with every other field as construction left it.
            return o;
        }

        /// <summary>Hands the tables to the engine stand-in.</summary>
        public static void Install()
        {
            // Scene names go to BuildOrder in the dictionary's enumeration order.
            SceneManager.BuildOrder = Scenes.Keys.ToList();
            // Build and BuildPrefab are handed over as the builders for scenes and for Resources
            // prefabs.
            SceneManager.SceneBuilder = Build;
            Resources.PrefabBuilder = BuildPrefab;
            // FillField becomes the engine's per-field hook.
            Engine.FieldOverride = FillField;
            // Copied last, so BoardFields entries replace any Fields entry with the same key.
            // Running Install again copies them again with the same result.
            foreach (KeyValuePair<string, Part> field in BoardFields) Fields[field.Key] = field.Value;
        }

        /// <summary>Root panels that the scenes keep hidden until the code shows them.</summary>
        public static readonly HashSet<Type> HiddenRoots = new HashSet<Type>
        {
            typeof(CSMapCreatorInfoInputPanelManager), typeof(CreativeSpaceQuestionDetailPanelManager), typeof(ClassroomLoginPanelController),
            typeof(CRAssignmentPanelManager), typeof(QrCodeScanningManager), typeof(StageDescriptionPanel), typeof(SettingsPanel)
        };

        static void Build(string sceneName)
        {
            // A name missing from Scenes logs an error and adds nothing; an empty entry adds
            // nothing without an error.
            if (!Scenes.TryGetValue(sceneName, out Type[] roots))
            {
                Debug.LogError("Scene '" + sceneName + "' is not in the scene table.");
                return;
            }
            foreach (Type t in roots)
            {
                // Each root is named after its type, for example "LCCommandManager".
                GameObject root = new GameObject(t.Name);
                // Deactivated before AddComponent, so the component joins an object that is
                // already inactive.
                if (HiddenRoots.Contains(t)) root.SetActive(false);
                root.AddComponent(t);
            }
            // Only the board game scene gets BoardCards, called after all its roots exist.
            if (sceneName == "ARBoardGame_Game1Only") BoardCards();
        }

        static GameObject BuildPrefab(string name)
        {
            // Unknown names return null and create no object.
            if (!Prefabs.TryGetValue(name, out Type[] components)) return null;
            GameObject g = new GameObject(name);
            // Components are added in table order on one object named after the Resources name.
            foreach (Type t in components) g.AddComponent(t);
            return g;
        }
    }
}
