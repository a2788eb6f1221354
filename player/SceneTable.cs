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
    public static class SceneTable
    {
        public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
        {
            ["VerifyAppData"] = new Type[] { typeof(VerifyAppData), typeof(VerifyAppDataUIManager), typeof(LCLoginManager), typeof(LCLoginUIManager), typeof(DecreteSwipeImagePanelManager), typeof(UniWebViewController), typeof(SettingsPanelModel), typeof(LCSettingsPanelView), typeof(ProgramButtonController), typeof(GeneralLoadingScreen) },
            ["VerifyAppData_SOD"] = new Type[] {  },
            ["login"] = new Type[] { typeof(LoginManager), typeof(LoginLanguageManager), typeof(GeneralErrorLanguageManager) },
            ["Login"] = new Type[] { typeof(LoginManager), typeof(LoginLanguageManager), typeof(GeneralErrorLanguageManager) },
            ["LevelMap"] = new Type[] { typeof(ChooseLevelManager), typeof(TutorialManager), typeof(SettingsPanel), typeof(TeacherInvitation) },
            ["StageMap"] = new Type[] { typeof(LevelMapManager), typeof(LevelMapPaging), typeof(StageDescriptionPanel), typeof(SettingsPanel), typeof(TeacherInvitation), typeof(StageMapTutorial) },
            ["LearningCenterLevel"] = new Type[] { typeof(LearningCenterLevelManager), typeof(LearningCenterLevelUIManager), typeof(StageDescriptionPanel), typeof(LearningCenterLoginManager), typeof(LearningCenterTutorialManager), typeof(TutorialManager), typeof(DecreteSwipeImagePanelManager), typeof(SettingsPanelModel), typeof(LCSettingsPanelView), typeof(LearningCenterLanguageManager), typeof(TeacherInvitation), typeof(UniWebViewController) },
            ["InAppReport"] = new Type[] { typeof(IARManager), typeof(IARUIManager) },
            ["ARGameMode_Single_ARKit"] = new Type[] { typeof(SingleModeGameSceneManager), typeof(SingleModeCodingGameManager), typeof(SingleModeGameSceneUIManager), typeof(LCStageMapManager), typeof(LCCommandManager), typeof(LCCommandUIManager), typeof(LCStageResult), typeof(ResultPanel), typeof(LCStarConditionManager), typeof(LCARModeManager), typeof(LCInGameTutorial), typeof(TutorialManager), typeof(LCMultiplayerManager), typeof(GameLanguageManager), typeof(InGameTutorialLanguageManager), typeof(CameraSlideController) },
            ["ARGameMode_Single_Vuforia"] = new Type[] { typeof(SingleModeGameSceneManager), typeof(SingleModeCodingGameManager), typeof(SingleModeGameSceneUIManager), typeof(LCStageMapManager), typeof(LCCommandManager), typeof(LCCommandUIManager), typeof(LCStageResult), typeof(ResultPanel), typeof(LCStarConditionManager), typeof(LCARModeManager), typeof(LCInGameTutorial), typeof(TutorialManager), typeof(LCMultiplayerManager), typeof(GameLanguageManager), typeof(InGameTutorialLanguageManager), typeof(CameraSlideController) },
            ["ARGameMode_Single_InteractiveLesson"] = new Type[] { typeof(SingleModeGameSceneManager), typeof(SingleModeCodingGameManager), typeof(SingleModeGameSceneUIManager), typeof(LCStageMapManager), typeof(LCCommandManager), typeof(LCCommandUIManager), typeof(LCStageResult), typeof(ResultPanel), typeof(LCStarConditionManager), typeof(LCARModeManager), typeof(LCInGameTutorial), typeof(TutorialManager), typeof(LCMultiplayerManager), typeof(GameLanguageManager), typeof(InGameTutorialLanguageManager), typeof(CameraSlideController) },
            ["ARGameMode_Collaboration"] = new Type[] { typeof(CollaborationGameSceneManager), typeof(CollaborationCodingGameManager), typeof(CollaborationGameSceneUIManager), typeof(LCMultiplayerManager), typeof(CollaborationPauseMenu), typeof(LCStageMapManager), typeof(LCCommandManager), typeof(LCCommandUIManager), typeof(LCStageResult), typeof(ResultPanel), typeof(LCStarConditionManager), typeof(GameLanguageManager) },
            ["ARGameMode_ACG"] = new Type[] { typeof(CollaborationGameSceneManager), typeof(CollaborationCodingGameManager), typeof(CollaborationGameSceneUIManager), typeof(LCMultiplayerManager), typeof(LCStageMapManager), typeof(LCCommandManager), typeof(LCCommandUIManager), typeof(LCStageResult), typeof(ResultPanel), typeof(GameLanguageManager) },
            ["ARGameMode_ClassroomCollab"] = new Type[] { typeof(ClassroomGameSceneManager), typeof(ClassroomCodingGameManager), typeof(ClassroomGameSceneUIManager), typeof(LCStageMapManager), typeof(LCStageResult), typeof(LCMultiplayerManager), typeof(GameLanguageManager) },
            ["ARGameMode_CreativeSpace"] = new Type[] { typeof(CSGameSceneManager), typeof(CSCodingGameManager), typeof(CSGameSceneUIManager), typeof(CSGameMapManager), typeof(CSCommandUIManager), typeof(CSGameResult), typeof(CSResultPanelManager), typeof(CSCameraSlideControl) },
            ["ARBoardGame_Game1Only"] = new Type[] { typeof(ARBoardGameManager), typeof(ARBoardGameUIManager), typeof(ImageTargetManager), typeof(SpaceWalkCoreGameManager), typeof(SpeedMatchCoreGameManager), typeof(ThunderGoCoreGameManager), typeof(EndGamePanelManager), typeof(ARBoardGameResultPanelManager), typeof(ARBGCodingGameManager), typeof(ARBGCommandManager), typeof(ARBGCommandUIManager), typeof(ARBoardGameModeObjectManager), typeof(ARBoardGamePrepareBoardPanelManager), typeof(ARBGInstructionCanvasManager), typeof(VirtualButtonController), typeof(CustomVuforiaManager) },
            ["Classroom"] = new Type[] { typeof(ClassroomManager), typeof(ClassroomSceneUIManager), typeof(ClassroomModeCommonUIObjectManager), typeof(ClassroomLoginPanelController), typeof(ClassroomGeneralBottomBarManager), typeof(ClassroomCollabQuestionSelectionPanelManager), typeof(CRAssignmentPanelManager) },
            ["ClassroomSelectLevel"] = new Type[] { typeof(ClassroomSelectLevelManager), typeof(ClassroomSelectLevelUIManager), typeof(SelectCreativeLevelScrollManager), typeof(CreativeSpaceQuestionDetailPanelManager) },
            ["CreativeSpace"] = new Type[] { typeof(CreativeSpaceSceneManager), typeof(CreativeSpaceMapCreationManager), typeof(CSMapEditingSceneUIManager), typeof(CSRelocationControlButtonManager), typeof(CSMapCreatorInfoInputPanelManager), typeof(CreativeSpaceQuestionDetailPanelManager) },
            ["InteractiveLessons"] = new Type[] { typeof(InteractiveLessonsManager), typeof(TextbookCanvasController), typeof(InteractiveLessonsUIManager), typeof(TextbookDownloadManager), typeof(TextbookEditModeController), typeof(StageDescriptionPanel) },
            ["ARMode"] = new Type[] { typeof(ARModeManager), typeof(StageMapManager), typeof(CommandManager), typeof(StageResult), typeof(MultiplayerManager), typeof(InGameTutorial), typeof(TutorialManager) },
            ["AR_GameScene01"] = new Type[] { typeof(CharacterMove) },
            ["ARBoard_VumarkQuestion"] = new Type[] { typeof(SwitchScene) },
            ["ARBoard_Footprint"] = new Type[] { typeof(SwitchScene) },
        };

        public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
        {
            ["LCGeneralPopupCanvas"] = new[] { typeof(LCGeneralAlertPopupViewController) },
            ["LCGeneralPopupCanvas_Type2"] = new[] { typeof(LCGeneralAlertPopupViewController) },
            ["LCGeneralLoadingCanvas"] = new[] { typeof(UnityEngine.UI.Canvas) },
        };

        /// <summary>What a field holds in the scene, where a blank placeholder would not do.</summary>
        public sealed class Part
        {
            public bool Active = true;
            public bool Prefab;
            public int Count = 1;
            public Type[] Components = new Type[0];
        }

        /// <summary>A placeholder object with these components.</summary>
        public static Part With(params Type[] components) => new Part { Components = components };

        /// <summary>An object that the scene keeps inactive until the code shows it.</summary>
        public static Part Inactive(params Type[] components) => new Part { Active = false, Components = components };

        /// <summary>A prefab carrying these components, for Instantiate.</summary>
        public static Part Prefab(params Type[] components) => new Part { Prefab = true, Components = components };

        /// <summary>An array or list of this many placeholders.</summary>
        public static Part Many(int count) => new Part { Count = count };

        /// <summary>Keyed "Component.field".</summary>
        public static readonly Dictionary<string, Part> Fields = new Dictionary<string, Part>
        {
            ["LearningCenterLevelManager.levelSelectPrefab"] = Prefab(typeof(LevelSelect)),
            ["LearningCenterLevelManager.chapterPanelPrefab"] = Prefab(typeof(ChapterPanel), typeof(UnityEngine.UI.Image)),
            ["LearningCenterLevelManager.levelSelectParent"] = Inactive(),
            ["LearningCenterLevelUIManager.missionPanelPrefab_Single"] = Prefab(typeof(SelectQuestionPanel_Single)),
            ["LearningCenterLevelUIManager.missionPanelPrefab_Collaboration"] = Prefab(typeof(SelectQuestionPanel_Collaboration)),
            ["LearningCenterLevelManager.chapterParent"] = Inactive(typeof(ChapterPanelPaging)),
            ["StageDescriptionPanel.localizedLabels"] = Many(6),
            ["AlertPopupViewControllerBase.standardPanelTemplate"] = Prefab(typeof(LCGeneralPanel)),
            ["LCGeneralAlertPopupViewController.generalYellowButtonTemplate"] = Prefab(typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Text)),
            ["LCGeneralAlertPopupViewController.generalWhiteButtonTemplate"] = Prefab(typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Text)),
            ["LearningCenterLanguageManager.localizedLabels"] = Many(8),
        };

        static object FillField(Component owner, System.Reflection.FieldInfo field)
        {
            for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (!Fields.TryGetValue(t.Name + "." + field.Name, out Part part)) continue;
                Type element = field.FieldType.IsArray ? field.FieldType.GetElementType()
                    : field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : null;
                if (element == null)
                    return Engine.ValueFor(field.FieldType, Engine.MakePlaceholder(owner, field.Name, part.Active, part.Prefab, part.Components));
                System.Collections.IList items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                for (int i = 0; i < part.Count; i++)
                    items.Add(Engine.ValueFor(element, Engine.MakePlaceholder(owner, field.Name + i, part.Active, part.Prefab, part.Components)));
                if (!field.FieldType.IsArray) return items;
                Array array = Array.CreateInstance(element, part.Count);
                items.CopyTo(array, 0);
                return array;
            }
            return null;
        }

        /// <summary>Hands the tables to the engine stand-in.</summary>
        public static void Install()
        {
            SceneManager.BuildOrder = Scenes.Keys.ToList();
            SceneManager.SceneBuilder = Build;
            Resources.PrefabBuilder = BuildPrefab;
            Engine.FieldOverride = FillField;
        }

        static void Build(string sceneName)
        {
            if (!Scenes.TryGetValue(sceneName, out Type[] roots))
            {
                Debug.LogError("Scene '" + sceneName + "' is not in the scene table.");
                return;
            }
            foreach (Type t in roots) new GameObject(t.Name).AddComponent(t);
        }

        static GameObject BuildPrefab(string name)
        {
            if (!Prefabs.TryGetValue(name, out Type[] components)) return null;
            GameObject g = new GameObject(name);
            foreach (Type t in components) g.AddComponent(t);
            return g;
        }
    }
}
