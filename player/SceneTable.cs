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
            ["VerifyAppData"] = new[] { typeof(VerifyAppData), typeof(VerifyAppDataUIManager), typeof(LCLoginManager), typeof(LCLoginUIManager), typeof(DecreteSwipeImagePanelManager), typeof(UniWebViewController), typeof(SettingsPanelModel), typeof(LCSettingsPanelView), typeof(ProgramButtonController), typeof(GeneralLoadingScreen) },
        };

        public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
        {
            ["LCGeneralPopupCanvas"] = new[] { typeof(LCGeneralAlertPopupViewController) },
            ["LCGeneralPopupCanvas_Type2"] = new[] { typeof(LCGeneralAlertPopupViewController) },
            ["LCGeneralLoadingCanvas"] = new[] { typeof(UnityEngine.UI.Canvas) },
        };

        /// <summary>Hands the tables to the engine stand-in.</summary>
        public static void Install()
        {
            SceneManager.BuildOrder = Scenes.Keys.ToList();
            SceneManager.SceneBuilder = Build;
            Resources.PrefabBuilder = BuildPrefab;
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
