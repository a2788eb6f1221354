// What Unity and the missing boot code do before the first scene: the scene table is installed,
// a configuration set is applied (the production set unless one is named) with its server
// addresses pointed at this machine, the API converter for its game mode is attached, and the
// first scene is loaded (or, as the editor plays any scene, the one named).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Boot
    {
        public static void Start(string serverUrl, string configSetName = null, string sceneName = null)
        {
            SceneTable.Install();
            UnityEngine.Networking.UnityWebRequest.LocalServer = serverUrl;

            GameConfigSetManager manager = new GameConfigSetManager();
            GameConfigSet set = configSetName == null
                ? manager.GetProductionConfigSet()
                : manager.GetAllConfigSets().FirstOrDefault(s => s.gameConfigSetName == configSetName)
                  ?? throw new ArgumentException("No configuration set named '" + configSetName + "'");
            // The MERS sets have a server of their own: the stand-in answers it under its own base address.
            set.baseURL = set.gameMode == GameConfigEnum.GameMode.MERS ? serverUrl + "/mers" : serverUrl;
            set.plLogURL = serverUrl;
            set.codingGalaxyWebBaseURL = serverUrl + "/web";
            set.socketURL = serverUrl + "/socket.io/";
            // The older level list's fixed host (GameDataConstant.GetAllLevelURL) is this server too,
            // unless the setting names others.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_REDIRECT_HOSTS")))
                Environment.SetEnvironmentVariable("GAME_REDIRECT_HOSTS", "stg.vendor.example");
            manager.SetRuntimeGameConfig(set);
            Singleton<APICallHandler>.instance.Init(GameConfig.GameMode);

            string firstScene = sceneName ?? GameManager.GetFirstSceneName();
            Debug.Log("[start] configuration set '" + set.gameConfigSetName + "', first scene " + firstScene);
            SceneManager.LoadNow(firstScene);
        }
    }
}
