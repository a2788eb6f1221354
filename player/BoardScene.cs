// The AR board game scene's objects that a blank placeholder would not serve: each game's board
// target with its corners and cells, the AR camera looking down on it, the mode cards, the
// characters, the card models, and the physical cards that lie on the board (Vuforia image targets
// and VuMarks, scene roots of their own).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia;

namespace Player
{
    public static partial class SceneTable
    {
        /// <summary>The AR camera's view: 100 px to the unit, its middle over this point of the boards, which all lie from the origin.</summary>
        static readonly Vector3 BoardCameraPosition = new Vector3(8f, 10f, 4f);

        /// <summary>
        /// Maps each "Type.field" key to the Part that builds what that field of the owning
        /// component should hold; each Custom lambda receives the owner component. Entries that
        /// cast the owner and read another field, such as the Spaceman position and animator
        /// entries reading a character model, need that field already filled when they run, or
        /// GetComponent is called on null.
        /// </summary>
        static readonly Dictionary<string, Part> BoardFields = new Dictionary<string, Part>
        {
            ["ARBoardCoreGameManagerBase.boardTracker"] = Custom(owner => BoardOf(owner).GetComponent<ImageTargetBehaviour>()),
            ["ARBoardCoreGameManagerBase.boardTrackerTransform"] = Custom(owner => BoardOf(owner).transform),
            ["ARBoardCoreGameManagerBase.boardCorner_LowerLeft"] = Custom(owner => BoardPart(owner, "boardCorner_LowerLeft")),
            ["ARBoardCoreGameManagerBase.boardCorner_LowerRight"] = Custom(owner => BoardPart(owner, "boardCorner_LowerRight")),
            ["ARBoardCoreGameManagerBase.boardCorner_UpperLeft"] = Custom(owner => BoardPart(owner, "boardCorner_UpperLeft")),
            ["ARBoardCoreGameManagerBase.boardCorner_UpperRight"] = Custom(owner => BoardPart(owner, "boardCorner_UpperRight")),
            ["ARBoardCoreGameManagerBase.boardGapMarker_Left"] = Custom(owner => BoardPart(owner, "boardGapMarker_Left")),
            ["ARBoardCoreGameManagerBase.boardGapMarker_Right"] = Custom(owner => BoardPart(owner, "boardGapMarker_Right")),
            ["SpaceWalkCoreGameManager.baseBlocks"] = Custom(owner => BoardPart(owner, "baseBlocks")),
            ["SpeedMatchCoreGameManager.baseBlocksLeft"] = Custom(owner => BoardPart(owner, "baseBlocksLeft")),
            ["SpeedMatchCoreGameManager.baseBlocksRight"] = Custom(owner => BoardPart(owner, "baseBlocksRight")),
            ["ThunderGoCoreGameManager.tilePosHolder"] = Custom(owner => BoardPart(owner, "tilePosHolder")),
            ["ThunderGoCoreGameManager.commandManager"] = Scene(typeof(LCCommandManager)),
            ["ImageTargetManager.vuforiaARCamera"] = Custom(owner =>
            {
                owner.gameObject.AddComponent<AudioSource>();
                Camera camera = Engine.MakePlaceholder(owner, "ARCamera", true, false, typeof(Camera), typeof(VuforiaBehaviour)).GetComponent<Camera>();
                camera.transform.position = BoardCameraPosition;
                // A 90 degree turn about x points the camera's forward axis straight down (0, -1,
                // 0), so from height 10 it looks onto the boards lying flat on the x–z plane at y
                // 0.
                camera.transform.eulerAngles = new Vector3(90f, 0f, 0f);
                // The MainCamera tag is what makes Camera.main return this camera, which
                // Commands.ScreenPoint uses to turn a collider's world position into a screen
                // point.
                camera.gameObject.tag = "MainCamera";
                return camera;
            }),
            ["ARBoardGameUIManager.selectGameModeCanvas"] = Custom(owner =>
            {
                // The three mode cards lie in the carousel's container, on the mode-selection canvas.
                owner.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
                // The canvas is returned as the field's value; the swiper, container and cards
                // below hang under it.
                GameObject canvas = Engine.MakePlaceholder(owner, "selectGameModeCanvas", true, false);
                ARBoardGameModeObjectSwiper swiper = Engine.MakePlaceholder(canvas.transform, "swiper", true, false, typeof(UnityEngine.UI.ScrollRect), typeof(ARBoardGameModeObjectSwiper)).GetComponent<ARBoardGameModeObjectSwiper>();
                Transform container = Engine.MakePlaceholder(swiper.transform, "stageObjectContainerTransform", true, false, typeof(RectTransform)).transform;
                // The swiper and the ScrollRect are both given the same container, so the cards
                // placed in it are what the scroll view moves.
                swiper.stageObjectContainerTransform = container;
                swiper.GetComponent<UnityEngine.UI.ScrollRect>().content = (RectTransform)container;
                // One card per mode, three in all, named after the mode and laid in the container
                // in this order.
                foreach (string mode in new[] { "SPACEWALK", "SPEEDMATCH", "THUNDERGO" })
                {
                    ARBoardGameModeObjectManager card = Engine.MakePlaceholder(container, mode, true, false, typeof(RectTransform), typeof(ARBoardGameModeObjectManager)).GetComponent<ARBoardGameModeObjectManager>();
                    // Each card points back at the shared swiper and gets its own child view
                    // object.
                    card.swiper = swiper;
                    card.view = Engine.MakePlaceholder(card, "view", true, false, typeof(ARBoardGameModeObjectView)).GetComponent<ARBoardGameModeObjectView>();
                }
                return canvas;
            }),
            ["ARBoardGamePrepareBoardPanelUIManager.instructionSpriteArr_Game1"] = Many(2),
            ["ARBoardGamePrepareBoardPanelUIManager.instructionSpriteArr_Game3"] = Many(2),
            ["ARBoardGameVFXManager.spaceWalkCharacterModel"] = Custom(owner => Character(owner, "spaceWalkCharacterModel")),
            ["ARBoardGameVFXManager.speedMatchCharacterLeftModel"] = Custom(owner => Character(owner, "speedMatchCharacterLeftModel")),
            ["ARBoardGameVFXManager.speedMatchCharacterRightModel"] = Custom(owner => Character(owner, "speedMatchCharacterRightModel")),
            ["ARBoardGameVFXManager.thunderGoCharacterModel"] = Custom(owner => Character(owner, "thunderGoCharacterModel")),
            ["ARBoardGameVFXManager.spaceWalkSpacemanPostion"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).spaceWalkCharacterModel).characterTransform.gameObject),
            ["ARBoardGameVFXManager.spaceWalkSpacemanAnimator"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).spaceWalkCharacterModel).characterAnimator),
            ["ARBoardGameVFXManager.speedMatchSpacemanLeftPostion"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).speedMatchCharacterLeftModel).characterTransform.gameObject),
            ["ARBoardGameVFXManager.speedMatchSpacemanLeftAnimator"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).speedMatchCharacterLeftModel).characterAnimator),
            ["ARBoardGameVFXManager.speedMatchSpacemanRightPostion"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).speedMatchCharacterRightModel).characterTransform.gameObject),
            ["ARBoardGameVFXManager.speedMatchSpacemanRightAnimator"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).speedMatchCharacterRightModel).characterAnimator),
            ["ARBoardGameVFXManager.thunderGoSpacemanPosition"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).thunderGoCharacterModel).characterTransform.gameObject),
            ["ARBoardGameVFXManager.thunderGoSpacemanAnimatoer"] = Custom(owner => CharacterPart(((ARBoardGameVFXManager)owner).thunderGoCharacterModel).characterAnimator),
            ["ARBoardGameVFXManager.indicatorList"] = Custom(owner => Enum.GetValues(typeof(ARBoardGameVFXManager.TrackerModelType)).Cast<ARBoardGameVFXManager.TrackerModelType>().Select(type =>
            {
                // A card's model: a goal's light, a question's on and off marks.
                GameObject model = Engine.MakePlaceholder(owner, type.ToString(), true, true);
                // The enum value's name decides which extra children the model gets; a name could
                // pass both tests below only if it starts with SpeedMatch_Question and ends with
                // _Goal.
                string name = type.ToString();
                if (name.EndsWith("_Goal")) Engine.MakePlaceholder(model.transform, "ParticleEndPointLight", true, false);
                // QuestionOn and QuestionOff are made with opposite first flags, the pair of marks
                // a question card switches between.
                if (name.StartsWith("SpeedMatch_Question")) { Engine.MakePlaceholder(model.transform, "QuestionOn", true, false); Engine.MakePlaceholder(model.transform, "QuestionOff", false, false); }
                // One pair per TrackerModelType value, in the enum's declared order, each linking
                // the value to the model made for it.
                return new ARBoardGameVFXManager.GameObjectByTrackerModelTypePair { trackerModelType = type, pairedObject = model };
            }).ToList()),
            ["ARBGCommandManager.commandActionBlockPrefab"] = Custom(owner =>
            {
                // The block carries LCActionBlocksAnswer and an Image, with an Icon image and a
                // Text label as children.
                GameObject block = Engine.MakePlaceholder(owner, "commandActionBlockPrefab", true, true, typeof(LCActionBlocksAnswer), typeof(UnityEngine.UI.Image));
                Engine.MakePlaceholder(block.transform, "Icon", true, false, typeof(UnityEngine.UI.Image));
                Engine.MakePlaceholder(block.transform, "Text", true, false, typeof(UnityEngine.UI.Text));
                return block;
            }),
            ["ARBoardGameResultPanelManager.viewPresenter"] = Custom(owner => Engine.MakePlaceholder(owner, "viewPresenter", true, false, typeof(ARBoardGameResultPanelViewPresenter)).GetComponent<ARBoardGameResultPanelViewPresenter>()),
            ["ARBoardGameResultPanelViewPresenter.viewSolutionObj"] = Custom(owner =>
            {
                // The presenter is made as a child of the result panel manager by the
                // viewPresenter entry above, so this parent lookup finds that manager.
                ARBoardGameResultPanelManager panel = owner.GetComponentInParent<ARBoardGameResultPanelManager>();
                // The dialog is handed the panel's view and close click handlers.
                return SolutionDialog(panel.OnViewSolutionViewBtnClick, panel.OnViewSolutionCloseBtnClick);
            }),
            ["ARBoardGameResultPanelViewPresenter.viewSolutionTitleText"] = Custom(owner => DialogText(((ARBoardGameResultPanelViewPresenter)owner).viewSolutionObj, "viewSolutionTitleText")),
            ["ARBoardGameResultPanelViewPresenter.viewSolutionDescriptionText"] = Custom(owner => DialogText(((ARBoardGameResultPanelViewPresenter)owner).viewSolutionObj, "viewSolutionDescriptionText")),
            ["ARBoardGameResultPanelViewPresenter.viewBtnText"] = Custom(owner => DialogText(((ARBoardGameResultPanelViewPresenter)owner).viewSolutionObj, "viewBtnText")),
            ["EndGamePanelUIManager.missionCompletedTxt"] = EndPanelText("missionCompletedTxt"),
            ["EndGamePanelUIManager.commentTxt"] = EndPanelText("commentTxt"),
            ["EndGamePanelUIManager.smallCommentTxt"] = EndPanelText("smallCommentTxt"),
            ["EndGamePanelUIManager.usedFootstepTxt"] = EndPanelText("usedFootstepTxt"),
            ["EndGamePanelUIManager.usedCommandTxt"] = EndPanelText("usedCommandTxt"),
            ["EndGamePanelUIManager.dialogBox"] = Inactive(),
            ["EndGamePanelUIManager.dialogTxt"] = Custom(owner => DialogText(((EndGamePanelUIManager)owner).dialogBox, "dialogTxt")),
            ["SpeedMatchCoreGameManager.virtualButtonPositions"] = Custom(owner => ARBoardVariable.SPEEMATCH_STARTPOS_POSITION_DICT
                .Select(corner => corner.Key.ToString().StartsWith("Right") ? new Position(corner.Value.x + ARBoardVariable.GAME2_EACH_SIDE_WIDTH_HEIGHT, corner.Value.y) : corner.Value).ToArray()),
            ["SpeedMatchCoreGameUIManager.preGameErrorDialogTxt"] = Custom(owner => DialogText(((SpeedMatchCoreGameUIManager)owner).preGameErrorDialog, "preGameErrorDialogTxt")),
            ["SpeedMatchCoreGameUIManager.collectedAnswerPanel"] = Custom(owner => HiddenIcons(owner, "collectedAnswerPanel")),
            ["SpeedMatchCoreGameUIManager.leftPlayerQuestionHolder"] = Custom(owner => HiddenIcons(owner, "leftPlayerQuestionHolder")),
            ["SpeedMatchCoreGameUIManager.rightPlayerQuestionHolder"] = Custom(owner => HiddenIcons(owner, "rightPlayerQuestionHolder")),
            ["SpeedMatchCoreGameUIManager.clearAnswer"] = Custom(owner => HiddenIcons(owner, "clearAnswer")),
            ["SpeedMatchCoreGameUIManager.clearQuestion"] = Custom(owner => HiddenIcons(owner, "clearQuestion")),
            ["VirtualButtonController.startPosVirtualButtons"] = Custom(owner => Enum.GetValues(typeof(StartPos)).Cast<StartPos>().Select(start => new VirtualButtonController.StartPosVirtualButton
            {
                startPos = start,
                virtualButton = Engine.MakePlaceholder(owner, start.ToString(), true, false, typeof(VirtualButtonBehaviour)).GetComponent<VirtualButtonBehaviour>(),
            }).ToArray()),
        };

        /// <summary>
        /// A game's board target: the image target with its found/lost handler for that mode, its four corners
        /// on the ground plane (x to the right, z upward on the screen), the gap between its halves, and the
        /// cells that the game looks up by position, one child a cell in rows from the lower left.
        /// </summary>
        static GameObject Board(Component owner, ARBoardVariable.BoardMode mode, float cell, float gap, params string[] cellHolders)
        {
            // The grid size comes from the manager itself, so the board's extent follows whatever
            // counts that game reports.
            int columns = ((ARBoardCoreGameManagerBase)owner).GetNoOfGridInWidth(), rows = ((ARBoardCoreGameManagerBase)owner).GetNoOfGridInHeight();
            // The name boardTracker is what BoardOf looks for, so this object is found again on
            // every later reference instead of being rebuilt.
            GameObject board = Engine.MakePlaceholder(owner, "boardTracker", true, false, typeof(ImageTargetBehaviour), typeof(ARBoardTrackableEventHandler));
            board.GetComponent<ARBoardTrackableEventHandler>().boardMode = mode;
            // The gap widens the board but not its height: for example 8 columns of 1.4 with a gap
            // of 1 give a width of 12.2.
            float width = columns * cell + gap, height = rows * cell;
            // Places a named child at ground height, x to the right and z upward, relative to the
            // board.
            void Corner(string name, float x, float z) => Engine.MakePlaceholder(board.transform, name, true, false).transform.localPosition = new Vector3(x, 0f, z);
            Corner("boardCorner_LowerLeft", 0f, 0f);
            Corner("boardCorner_LowerRight", width, 0f);
            Corner("boardCorner_UpperLeft", 0f, height);
            Corner("boardCorner_UpperRight", width, height);
            // Only a board with a gap gets the two gap markers; for Space Walk and Thunder Go (gap
            // 0) the gap marker fields get Engine.LeaveEmpty from BoardPart.
            if (gap > 0f)
            {
                // columns / 2 is integer division, so 7 columns put the left marker after 3 cells;
                // the right marker sits one gap further on.
                Corner("boardGapMarker_Left", columns / 2 * cell, 0f);
                Corner("boardGapMarker_Right", columns / 2 * cell + gap, 0f);
            }
            // The columns are split evenly between the holders by integer division; 8 columns over
            // two holders give 4 a row each, and 7 would give 3, leaving a column with no cells.
            int perHolder = columns / cellHolders.Length;
            for (int h = 0; h < cellHolders.Length; h++)
            {
                // Holder names match the baseBlocks and tilePosHolder keys in BoardFields, which
                // look them up through BoardPart.
                Transform holder = Engine.MakePlaceholder(board.transform, cellHolders[h], true, false).transform;
                // Cells are numbered row by row from the lower left: cell index x + y * perHolder,
                // so with 4 a row, the cell at x 1 in row 2 is cell9.
                for (int y = 0; y < rows; y++)
                    for (int x = 0; x < perHolder; x++)
                        Engine.MakePlaceholder(holder, "cell" + (x + y * perHolder), true, false).transform.localPosition = new Vector3(h * (perHolder * cell + gap) + (x + 0.5f) * cell, 0f, (y + 0.5f) * cell);
            }
            return board;
        }

        /// <summary>The manager's board target, made at its first reference.</summary>
        static GameObject BoardOf(Component owner)
        {
            // Transform.Find with a plain name looks only at direct children, so the board is
            // found only where Board made it under this owner.
            Transform made = owner.transform.Find("boardTracker");
            if (made != null) return made.gameObject;
            // The owner's runtime type picks the board layout; any manager that is neither Space
            // Walk nor Speed Match gets the Thunder Go board.
            switch (owner)
            {
                case SpaceWalkCoreGameManager _: return Board(owner, ARBoardVariable.BoardMode.SpaceWalk, ARBoardVariable.SpaceWalkTileDistance, 0f, "baseBlocks");
                // Speed Match is the only layout with a gap and two holders, one for each player's
                // half.
                case SpeedMatchCoreGameManager _: return Board(owner, ARBoardVariable.BoardMode.SpeedMatch, 1.4f, 1f, "baseBlocksLeft", "baseBlocksRight");
                default: return Board(owner, ARBoardVariable.BoardMode.ThunderGo, ARBoardVariable.ThunderGoTileDistance, 0f, "tilePosHolder");
            }
        }

        /// <summary>A named part of the manager's board target; none where the board has no such part.</summary>
        static object BoardPart(Component owner, string name) => (object)BoardOf(owner).transform.Find(name) ?? Engine.LeaveEmpty;

        /// <summary>A character model: its controller, and the moving figure with its animator inside it.</summary>
        static GameObject Character(Component owner, string name)
        {
            // The model carries the controller; the animated figure is a child named spaceman.
            GameObject model = Engine.MakePlaceholder(owner, name, true, false, typeof(ARBGPlayerController));
            ARBGPlayerController controller = model.GetComponent<ARBGPlayerController>();
            // The controller's transform and animator both point at that child, which
            // CharacterPart reads back for the VFX manager's position and animator fields.
            controller.characterTransform = Engine.MakePlaceholder(model.transform, "spaceman", true, false, typeof(Animator)).transform;
            controller.characterAnimator = controller.characterTransform.GetComponent<Animator>();
            return model;
        }

        /// <summary>A holder of eight card icons, one a card of a colour, shown as the cards are collected or cleared.</summary>
        static GameObject HiddenIcons(Component owner, string name)
        {
            GameObject holder = Engine.MakePlaceholder(owner, name, true, false);
            // Children are named after the holder plus an index 0 to 7, for example clearAnswer0
            // to clearAnswer7, each made with the first flag false.
            for (int i = 0; i < 8; i++) Engine.MakePlaceholder(holder.transform, name + i, false, false);
            return holder;
        }

        /// <summary>A text of the end panel, inside its background, which the panel shows and hides.</summary>
        static Part EndPanelText(string name) => Custom(owner => DialogText(((EndGamePanelUIManager)owner).spaceWalkBackground, name));

        /// <summary>
        /// Lets the VFX entries reuse the figure that Character already built instead of making a
        /// second one.
        /// </summary>
        static ARBGPlayerController CharacterPart(GameObject model) => model.GetComponent<ARBGPlayerController>();

        /// <summary>
        /// The boxset's cards, each an image target that a camera tracks: eight footprints, the start and the
        /// goal (Space Walk, and Thunder Go's start and goal), eight obstacles, and sixteen VuMarks numbered 0 to
        /// 15 whose number the tracker reports while it sees them.
        /// </summary>
        static void BoardCards()
        {
            // Cards are plain new GameObjects with no parent, so each becomes a root of the scene
            // rather than a child of the board.
            GameObject Card(string name, Type target, Type handler)
            {
                GameObject card = new GameObject(name);
                card.AddComponent(target);
                card.AddComponent(handler);
                return card;
            }
            // "0" + i gives FootPrint_00 to FootPrint_07, because i stays below 10.
            for (int i = 0; i < 8; i++)
                Card("FootPrint_0" + i, typeof(ImageTargetBehaviour), typeof(FootprintTrackableEventHandler)).GetComponent<FootprintTrackableEventHandler>().trackerType = ARBoardVariable.TrackerType.SpaceWalk_Footstep;
            // The start and goal cards use the footprint handler too, told apart only by their
            // tracker type.
            Card("Starting_v2", typeof(ImageTargetBehaviour), typeof(FootprintTrackableEventHandler)).GetComponent<FootprintTrackableEventHandler>().trackerType = ARBoardVariable.TrackerType.SpaceWalk_Starting;
            Card("Goal", typeof(ImageTargetBehaviour), typeof(FootprintTrackableEventHandler)).GetComponent<FootprintTrackableEventHandler>().trackerType = ARBoardVariable.TrackerType.SpaceWalk_Goal;
            for (int i = 0; i < 8; i++)
                Card("Obstacle_0" + i, typeof(ImageTargetBehaviour), typeof(ObstacleTrackableEventHandler)).GetComponent<ObstacleTrackableEventHandler>().trackerType = ARBoardVariable.TrackerType.ThunderGo_Obstacle;
            // i.ToString("00") pads to two digits, naming the cards VuMark_00 to VuMark_15.
            for (int i = 0; i < 16; i++)
            {
                GameObject card = Card("VuMark_" + i.ToString("00"), typeof(VuMarkBehaviour), typeof(VuMarkQst));
                // question and vuMark are declared inside the loop body, so each iteration's
                // handler below captures its own card's pair.
                VuMarkQst question = card.GetComponent<VuMarkQst>();
                question.trackerType = ARBoardVariable.TrackerType.SpeedMatchVuMark;
                VuMarkBehaviour vuMark = card.GetComponent<VuMarkBehaviour>();
                // The mark's number is set to the loop index, so card VuMark_07 reports 7.
                vuMark.NumericValue = i;
                // The handler reads NumericValue when tracking happens, not the loop index, and
                // passes it unpadded, so card 7 shows "7".
                vuMark.VuMarkTracked += () => question.UpdateVuMarkNumText(vuMark.NumericValue.ToString());
            }
        }
    }
}
