/*
 * A MonoBehaviour singleton collecting shared helpers: file copying and unzipping, streaming-asset
 * reads, downloads, image-to-sprite loading, JSON and database-row mapping, popups, loading
 * canvases, child arrangement, animation waits, question caching and Unix timestamp conversion.
 * Awake attaches a DownloadHandler and loads the default popup and loading prefabs, so the
 * instance methods, and the static popup helpers that go through Singleton<GameUtil>.Instance,
 * rely on Awake having run. Asynchronous work runs as coroutines on this object and reports back
 * through callbacks. Copying or downloading with unzipping stages the data in a timestamp-named
 * zip in the temp folder, extracts it into the destination and then deletes the zip. The static
 * helpers keep no state of their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Dallatix.UI.AlertPopup;
using UnityEngine;
using UnityEngine.UI;
using Dallatix.Networking;
using static Dallatix.UI.AlertPopup.AlertPopupViewControllerBase;

namespace Dallatix.Core
{
    public class GameUtil : Singleton<GameUtil>
    {
        #region Download File Methods
        /// <summary>
        /// Created in Awake. Every download, progress and stop call forwards to it, keyed by the
        /// integer request id it hands out.
        /// </summary>
        private DownloadHandler downloadHandlerInstance;
        #endregion

        /// <summary>
        /// A prefab template, not a scene instance. Popup creation clones it.
        /// </summary>
        private GameObject defaultAlertPopupTemplate;
        /// <summary>
        /// A prefab template. The loading-canvas methods look up the scene instance by this
        /// prefab's name.
        /// </summary>
        private GameObject defaultLoadingCanvas;

        /// <summary>
        /// Both prefabs must exist at these Resources paths, because the loading-canvas and popup
        /// methods dereference them without checking. The downloader lives on this same GameObject,
        /// so destroying the object removes it too.
        /// </summary>
        private void Awake()
        {
            if (downloadHandlerInstance == null)
            {
                downloadHandlerInstance = gameObject.AddComponent<DownloadHandler>();
            }
            if (defaultAlertPopupTemplate == null)
            {
                defaultAlertPopupTemplate = Resources.Load<GameObject>("Prefabs/LCGeneralPopupCanvas");
            }
            if (defaultLoadingCanvas == null)
            {
                defaultLoadingCanvas = Resources.Load<GameObject>("Prefabs/LCGeneralLoadingCanvas");
            }

        }

        /// <summary>
        /// Fills 1-based placeholders in order, with argument i replacing every "{i+1}". For
        /// example, ("file_{1}.zip", "123") gives "file_123.zip". Placeholders without a matching
        /// argument stay as they are, and extra arguments are ignored.
        /// </summary>
        public static string CPStringReplace(string baseString, params string[] orderedStringsToReplace)
        {
            string result = baseString;
            for (int i = 0; i < orderedStringsToReplace.Length; i++)
            {
                result = result.Replace("{" + (i + 1) + "}", orderedStringsToReplace[i]);
            }

            return result;
        }

        #region Local File Methods

        /// <summary>
        /// 複製檔案
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <param name="isNeedUnzip"></param>
        /// <param name="onFinished"></param>
        public void CopyLocalFile(string sourcePath, string destPath, bool isNeedUnzip, Action<bool> onFinished)
        {
            // Runs as a coroutine on this object, so the copy stops if the GameObject is
            // deactivated or destroyed before it ends. onFinished receives true only when the file
            // was copied, and also extracted when that was requested.
            StartCoroutine(CopyLocalFileCoroutine(sourcePath, destPath, isNeedUnzip, onFinished));
        }

        public void ReadStreamingAssetFile(string sourcePath, bool isFullPath, Action<string[]> onFinishedCallback)
        {
            // The callback gets the file's lines, or null when the file can't be read. A null
            // callback makes the call do nothing.
            StartCoroutine(ReadStreamingAssetFileCoroutine(sourcePath, isFullPath, onFinishedCallback));
        }

        /// <summary>
        /// The name comes from the current time in milliseconds plus a unique suffix placed into the
        /// temp template, so a timestamp of 123000 gives a name such as Temp/file_123000_&lt;suffix&gt;.zip.
        /// </summary>
        private static string GetBeforeUnzipTempFilePath()
        {
            string timestampString = ConvertDateTimeToTimestampMillisecondLong(DateTime.Now).ToString() + "_" + Guid.NewGuid().ToString("N");

            return CPStringReplace(FrameworkConstant.LocalTempFilePath_Template, timestampString);
        }

        /// <summary>
        /// The archive is deleted only after extraction returns. If Unzip throws, the zip stays on
        /// disk and the exception reaches the caller.
        /// </summary>
        public static void UnzipWithDelete(string zipFilePath, string extractPath)
        {
            Unzip(zipFilePath, extractPath);
            DeleteFile(zipFilePath);
        }

        public static void Unzip(string zipFilePath, string extractPath)
        {
            ZipUtil.Unzip(zipFilePath, extractPath);
        }

        /// <summary>
        /// 不刪除Folder本身
        /// </summary>
        /// <param name="folderPath"></param>
        public static void DeleteAllFilesInFolder(string folderPath)
        {
            // A missing folder is treated as already empty.
            if (!Directory.Exists(folderPath))
            {
                Debug.Log("Folder does not exists. No need to do anything.");
                return;
            }

            DirectoryInfo dir = new DirectoryInfo(folderPath);

            // GetFiles without options lists only the top level, so subfolders and the files
            // inside them are left in place.
            FileInfo[] fileinfo = dir.GetFiles();
            foreach (FileInfo file in fileinfo)
            {
                DeleteFile(file.FullName);
            }
        }

        public static void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }
        #endregion

        #region Image Methods
        /// <summary>
        /// Builds a sprite that covers the whole texture with a centred pivot. A pixelsPerUnit of
        /// -1 selects Sprite.Create's default of 100, and any other value is passed through. An
        /// unreadable file or a throwing Sprite.Create falls back to a Resources.Load call instead
        /// of raising an error.
        /// </summary>
        public Sprite GetImageByPath(string path, bool isEncrypted = false, float pixelsPerUnit = -1f)
        {
            Texture2D tx = GetTexture2DByPath(path, isEncrypted);
            if (tx == null)
            {
                return Resources.Load<Sprite>(string.Empty);
            }

            try
            {
                Sprite sp;
                if (pixelsPerUnit == -1)
                {
                    sp = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    sp = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                }


                return sp;
            }
            catch (Exception)
            {
                return Resources.Load<Sprite>(string.Empty);
            }
        }

        /// <summary>
        /// 根據內容設定大小
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fitPixel"></param>
        /// <param name="isFitHeightPixel"></param>
        /// <returns></returns>
        public Sprite GetImageByPath(string path, float fitPixel, bool isFitHeightPixel, bool isEncrypted = false)
        {
            // Sizes the sprite so that the chosen side spans fitPixel / 100 world units, which is
            // fitPixel pixels on a canvas whose reference pixels-per-unit is 100.
            Texture2D tx = GetTexture2DByPath(path, isEncrypted);
            if (tx == null)
            {
                return Resources.Load<Sprite>(string.Empty);
            }

            try
            {
                float pixelSpecificSize;
                if (isFitHeightPixel)
                {
                    pixelSpecificSize = tx.height;
                }
                else
                {
                    pixelSpecificSize = tx.width;
                }
                // For example, a 512-pixel-tall texture with fitPixel 256 and isFitHeightPixel set
                // gives 512 / 256 * 100 = 200 pixels per unit. The sprite is then 512 / 200 = 2.56
                // units tall, and its width keeps the texture's aspect ratio.
                float pixelsPerUnitValue = pixelSpecificSize / (float)fitPixel * 100;

                Sprite sp = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0.5f, 0.5f), pixelsPerUnitValue);

                return sp;
            }
            catch (Exception e)
            {
                print(e.Message);
                return Resources.Load<Sprite>(string.Empty);
            }
        }
        #endregion

        #region JSON File
        public static string GetLocalJSONFilePersistentPath(string jsonFileName)
        {
            // Joins the name to the JSON folder with '/'. The name is used as given, so it may
            // include subfolders and must include any extension.
            return $"{FrameworkConstant.LocalJSONFileFolderPath}/{jsonFileName}";
        }

        /// <summary>
        /// 取得本地JSON建立的實體class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonFileName"></param>
        /// <returns></returns>
        public static T GetClassFromLocalJSONFile<T>(string jsonFileName, bool isEncrypted = false)
        {
            // Every failure path yields default(T): a missing file, empty text, a read error or a
            // parse exception. Callers therefore can't tell these apart from each other.
            try
            {
                string filePath = GetLocalJSONFilePersistentPath(jsonFileName);

                if (File.Exists(filePath))
                {
                    var jsonString = File.ReadAllText(filePath);
                    if (jsonString != null && jsonString != string.Empty)
                    {
                        // JsonUtility fills only the fields it can serialize, and keys absent from
                        // the text leave those fields at their defaults.
                        T jsonClass = JsonUtility.FromJson<T>(jsonString);

                        return jsonClass;
                    }
                }
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        /// <summary>
        /// 取得JSON string建立的實體class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static T GetClassFromJSONString<T>(string jsonString)
        {
            // Unlike the file-based variant, this one catches nothing, so a malformed string's
            // parse exception reaches the caller.
            if (jsonString != null && jsonString != string.Empty)
            {
                T jsonClass = JsonUtility.FromJson<T>(jsonString);

                return jsonClass;
            }

            return default(T);
        }


        /// <summary>
        /// Maps each row to a new T by matching column names to public fields case-insensitively,
        /// so T needs a public parameterless constructor. Entries keep the row order. A null or
        /// empty input gives an empty list, never null.
        /// </summary>
        public static List<T> ConvertToClass<T>(List<DataRow> dataList)
        {
            List<T> classList = new List<T>();
            if (dataList == null || dataList.Count == 0)
            {
                return classList;
            }

            foreach (DataRow row in dataList)
            {
                T classInstance = (T)Activator.CreateInstance(typeof(T));
                // The field map is rebuilt for every row. Two public fields whose names differ
                // only in case make Dictionary.Add throw.
                Dictionary<string, FieldInfo> fieldDictionary = new Dictionary<string, FieldInfo>();
                var fieldInfoList = classInstance.GetType().GetFields();
                foreach (var fieldInfo in fieldInfoList)
                {
                    fieldDictionary.Add(fieldInfo.Name.ToLower(), fieldInfo);
                }

                var rowKeys = row.Keys;
                foreach (string columnName in rowKeys)
                {
                    // DBNull values and columns without a matching field are skipped, so those
                    // fields keep the values the constructor gave them.
                    if (row[columnName] != System.DBNull.Value)
                    {
                        if (fieldDictionary.ContainsKey(columnName.ToLower()) == false)
                        {
                            continue;
                        }

                        object columnValue = row[columnName];
                        var fieldInfo = fieldDictionary[columnName.ToLower()];
                        if (columnValue != null)
                        {
                            if (fieldInfo.FieldType != columnValue.GetType())
                            {
                                // A string value bound for an int field is skipped rather than
                                // parsed, so that field keeps its constructed value.
                                if (fieldInfo.FieldType.Equals(typeof(int)) && columnValue.GetType().Equals(typeof(string)))
                                {
                                    continue;
                                }
                                // Other type mismatches go through Convert.ChangeType, so a long 5
                                // headed for an int field is stored as int 5. A value that can't
                                // be converted throws out of the whole method and discards rows
                                // already built.
                                columnValue = Convert.ChangeType(columnValue, fieldInfo.FieldType);
                            }
                            fieldInfo.SetValue(classInstance, columnValue);
                        }
                    }
                }

                classList.Add(classInstance);

            }

            return classList;
        }
        #endregion

        public static string RemoveURLScheme(string originalURL)
        {
            int schemeEndIndex = originalURL.IndexOf("://");
            if (schemeEndIndex < 0)
            {
                return originalURL;
            }
            string result = originalURL.Substring(schemeEndIndex + 3);

            return result;
        }

        /// <summary>
        /// Starts a download and returns the DownloadHandler request id that GetDownloadProgress
        /// and the ForceStop methods take. With isNeedUnzip set, the file lands in a temp zip and
        /// destPath is the folder it is extracted into. Otherwise destPath is the target file
        /// itself.
        /// </summary>
        public int DownlaodFile(string sourcePath, string destPath, bool isNeedUnzip, Action<DownloadEnum.DownloadResultType> onFinished, Action onBeforeUnzipAction = null)
        {
            string downloadDestPath = destPath;
            if (isNeedUnzip)
            {
                downloadDestPath = GetBeforeUnzipTempFilePath();
            }

            // Wraps the caller's callback so that extraction finishes before onFinished runs.
            // onBeforeUnzipAction fires only on Success when unzipping, just before extraction.
            // onFinished fires for every result type.
            Action<DownloadEnum.DownloadResultType> innerOnFinished = (resultType) =>
            {
                print($"Download file Completed : \nsourcePath : {sourcePath}\ndestPath : {downloadDestPath}\nisNeedUnzip : {isNeedUnzip}\nDownloadResultType{resultType.ToString()}");

                if (resultType == DownloadEnum.DownloadResultType.Success)
                {
                    if (isNeedUnzip)
                    {
                        onBeforeUnzipAction?.Invoke();
                        UnzipWithDelete(downloadDestPath, destPath);
                    }
                }
                onFinished?.Invoke(resultType);
            };

            print($"Start download file : \nsourcePath : {sourcePath}\ndestPath : {downloadDestPath}\nisNeedUnzip : {isNeedUnzip}");

            int result = downloadHandlerInstance.DownloadFile(sourcePath, downloadDestPath, innerOnFinished);

            return result;
        }

        public float GetDownloadProgress(int downloadRequestId)
        {
            return downloadHandlerInstance.GetDownloadProgress(downloadRequestId);
        }

        public void ForceStopDownload(int downloadRequestId)
        {
            downloadHandlerInstance.ForceStopDownload(downloadRequestId);
        }

        public void ForceStopDownloadAll()
        {
            downloadHandlerInstance.ForceStopDownloadAll();
        }

        #region Loading Canvas
        /// <summary>
        /// With no argument, it reuses a scene object named like the prefab, or instantiates the
        /// prefab and renames the copy. The rename is needed because Instantiate appends "(Clone)",
        /// which the next GameObject.Find would miss. Only the Canvas component is toggled, so the
        /// GameObject stays active and Find, which skips inactive objects, keeps returning the same
        /// instance.
        /// </summary>
        public void ShowLoadingCanvas(GameObject loadingCanvas = null)
        {
            if (loadingCanvas == null)
            {
                loadingCanvas = GameObject.Find(defaultLoadingCanvas.name);
                if (loadingCanvas == null)
                {
                    loadingCanvas = Instantiate(defaultLoadingCanvas);
                    loadingCanvas.name = defaultLoadingCanvas.name;
                }
            }
            loadingCanvas.GetComponent<Canvas>().enabled = true;
        }

        public void HideLoadingCanvas(GameObject loadingCanvas = null)
        {
            // Hiding never creates an instance; when none exists in the scene, it returns without
            // doing anything.
            if (loadingCanvas == null)
            {
                loadingCanvas = GameObject.Find(defaultLoadingCanvas.name);
                if (loadingCanvas == null)
                {
                    return;
                }
            }
            loadingCanvas.GetComponent<Canvas>().enabled = false;
        }
        #endregion

        #region Alert Popup Methods
        /// <summary>
        /// 取得預設的Alert Dialog物件
        /// </summary>
        /// <returns></returns>
        public static AlertPopupViewControllerBase GetDefaultAlertPopupViewController()
        {
            // Reads the template through the singleton, so this requires GameUtil's Awake to have
            // loaded the prefab. It returns the template's own component rather than a copy, so
            // changing it alters every popup created afterwards.
            return Singleton<GameUtil>.Instance.defaultAlertPopupTemplate.GetComponent<AlertPopupViewControllerBase>();
        }

        /// <summary>
        /// 建立預設的Alert Dialog物件
        /// </summary>
        /// <param name="details"></param>
        /// <returns></returns>
        public static AlertPopupViewControllerBase CreateAlertPopupInstance(AlertPopupDetails details)
        {
            AlertPopupViewControllerBase alertPopupTemplate = GetDefaultAlertPopupViewController();
            return CreateAlertPopupInstance(details, alertPopupTemplate);
        }

        /// <summary>
        /// A null or empty path falls back to the default template, and so does a prefab without an
        /// AlertPopupViewControllerBase. If nothing loads at the path, or creation throws, the
        /// exception is swallowed and the result is null, so callers must check it.
        /// </summary>
        public static AlertPopupViewControllerBase CreateAlertPopupInstance(AlertPopupDetails details, string alertPopupTemplateResourcesPath)
        {
            if (string.IsNullOrEmpty(alertPopupTemplateResourcesPath))
            {
                return CreateAlertPopupInstance(details);
            }

            AlertPopupViewControllerBase newAlertPopupObject = null;

            try
            {
                GameObject alertPopupTemplatePrefab = Resources.Load<GameObject>(alertPopupTemplateResourcesPath);
                AlertPopupViewControllerBase templateViewController = alertPopupTemplatePrefab.GetComponent<AlertPopupViewControllerBase>();
                if (templateViewController == null)
                {
                    newAlertPopupObject = CreateAlertPopupInstance(details);
                }
                else
                {
                    newAlertPopupObject = CreateAlertPopupInstance(details, templateViewController);
                }
            }
            catch (Exception)
            {

            }
            // Frees assets nothing references any more, such as a loaded template prefab that went
            // unused. The popup just created keeps the assets it references.
            Resources.UnloadUnusedAssets();
            return newAlertPopupObject;
        }

        /// <summary>
        /// Clones the template's whole GameObject and initialises only the clone with the details,
        /// leaving the template untouched. A null template falls back to the default one.
        /// </summary>
        public static AlertPopupViewControllerBase CreateAlertPopupInstance(AlertPopupDetails details, AlertPopupViewControllerBase alertPopupTemplate)
        {
            if (alertPopupTemplate == null)
            {
                alertPopupTemplate = GetDefaultAlertPopupViewController();
            }

            GameObject newAlertPopupObject = GameObject.Instantiate(alertPopupTemplate.gameObject);
            AlertPopupViewControllerBase newViewController = newAlertPopupObject.GetComponent<AlertPopupViewControllerBase>();

            newViewController.Init(details, true);

            return newViewController;
        }
        #endregion

        #region Chilren of Unity Transform
        /// <summary>
        /// 將子物件插到Parent Transform裡(新增到最後面)
        /// </summary>
        /// <param name="parentTransform"></param>
        /// <param name="childrenList"></param>
        /// <param name="isZPosZero"></param>
        /// <param name="startSiblingIndex"></param>
        /// <param name="isWorldPositionStay"></param>
        public static void InsertChildrenListToParentTransform(Transform parentTransform, List<Transform> childrenList, bool isZPosZero = false, int startSiblingIndex = -1, bool isWorldPositionStay = true)
        {
            // The flag is true when the start index is out of range, and then children are simply
            // appended in list order. Otherwise they fill consecutive indexes from
            // startSiblingIndex. The range check uses the child count from before any insertion.
            bool needSetSiblingIndex = false;
            if (startSiblingIndex < 0 || startSiblingIndex >= parentTransform.childCount)
            {
                needSetSiblingIndex = true;
            }
            int currentSiblingIndex = startSiblingIndex;

            Vector3 localScale = Vector3.one;
            if (childrenList.Count > 0)
            {
                // The scale is read before reparenting. Every inserted child ends up with the
                // first child's original local scale, overriding whatever SetParent computed to
                // keep world scale.
                localScale = childrenList[0].localScale;
            }
            for (int i = 0; i < childrenList.Count; i++)
            {
                Transform childTransform = childrenList[i];
                childTransform.SetParent(parentTransform, isWorldPositionStay);
                childTransform.localScale = localScale;
                if (isZPosZero)
                {
                    // This runs after reparenting, so it zeroes z relative to the new parent.
                    childTransform.localPosition = new Vector3(childTransform.localPosition.x, childTransform.localPosition.y, 0f);
                }

                if (needSetSiblingIndex == false)
                {
                    // For example, a parent with children P0, P1 and P2, a start index of 1 and
                    // the list A, B: A is appended and moved to index 1, then B to index 2. The
                    // result is P0, A, B, P1, P2.
                    childTransform.SetSiblingIndex(currentSiblingIndex);
                    currentSiblingIndex++;
                }
            }
        }

        /// <summary>
        /// Turns the list into transforms in the same order and hands off to the Transform
        /// overload. The MonoBehaviour overload below does the same.
        /// </summary>
        public static void InsertChildrenListToParentTransform(Transform parentTransform, List<GameObject> childrenList, bool isZPosZero = false, int startSiblingIndex = -1, bool isWorldPositionStay = true)
        {
            List<Transform> innerChildrenList = new List<Transform>();
            foreach (var child in childrenList)
            {
                innerChildrenList.Add(child.transform);
            }

            InsertChildrenListToParentTransform(parentTransform, innerChildrenList, isZPosZero, startSiblingIndex, isWorldPositionStay);
        }

        public static void InsertChildrenListToParentTransform<T>(Transform parentTransform, List<T> childrenList, bool isZPosZero = false, int startSiblingIndex = -1, bool isWorldPositionStay = true) where T : MonoBehaviour
        {
            List<Transform> innerChildrenList = new List<Transform>();
            foreach (var child in childrenList)
            {
                innerChildrenList.Add(child.transform);
            }

            InsertChildrenListToParentTransform(parentTransform, innerChildrenList, isZPosZero, startSiblingIndex, isWorldPositionStay);
        }

        /// <summary>
        /// 刪除子物件與之底下的所有物件
        /// </summary>
        /// <param name="parentTransform"></param>
        /// <param name="destoryChildTag"></param>
        public static void DestroyChildren(Transform parentTransform, string destoryChildTag = null)
        {
            // Children are collected first because reparenting while enumerating the transform
            // would change the sequence being walked. A null tag selects every direct child, and
            // grandchildren are removed along with their parent.
            List<Transform> childTransformList = new List<Transform>();
            foreach (Transform childTransform in parentTransform.transform)
            {
                if (destoryChildTag == null || childTransform.tag == destoryChildTag)
                {
                    childTransformList.Add(childTransform);
                }
            }

            foreach (Transform childTransform in childTransformList)
            {
                // Detaching takes the child out of the parent's child list at once, because
                // Destroy only takes effect at the end of the frame.
                childTransform.SetParent(null);
                GameObject.Destroy(childTransform.gameObject);
            }

            Resources.UnloadUnusedAssets();
        }
        #endregion

        #region Private Methods
        private IEnumerator CopyLocalFileCoroutine(string sourcePath, string destPath, bool isNeedUnzip, Action<bool> onFinished)
        {
            // When unzipping, the source is copied to a temp zip that is then extracted into
            // destPath and deleted. The folder created below belongs to the copy target, which in
            // that case is the temp folder.
            string copyDestPath = destPath;
            if (isNeedUnzip)
            {
                copyDestPath = GetBeforeUnzipTempFilePath();
            }

            string folderPath = Path.GetDirectoryName(copyDestPath);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            bool isSuccess = false;

            // On Android, streaming assets sit inside the compressed package and can't be opened
            // with File, so the source is fetched as a URL through WWW and polled each frame.
            // Other platforms use a plain file copy that overwrites any existing target.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(sourcePath);
                www.threadPriority = ThreadPriority.Low;
                while (!www.isDone)
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    File.WriteAllBytes(copyDestPath, www.bytes);
                    if (isNeedUnzip)
                    {
                        UnzipWithDelete(copyDestPath, destPath);
                    }
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }
                www.Dispose();
                // onFinished runs once per call. If writing or extraction throws, the coroutine
                // ends before reaching this point.
                onFinished?.Invoke(isSuccess);
            }
            else
            {
                if (File.Exists(sourcePath))
                {
                    File.Copy(sourcePath, copyDestPath, true);
                    if (isNeedUnzip)
                    {
                        UnzipWithDelete(copyDestPath, destPath);
                    }
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }

                // A missing source reports false without touching the destination.
                onFinished?.Invoke(isSuccess);
            }
        }

        private IEnumerator ReadStreamingAssetFileCoroutine(string sourcePath, bool isFullPath, Action<string[]> onFinishedCallback)
        {
            if (onFinishedCallback == null)
            {
                yield break;
            }

            // A relative path gets a leading slash and the streaming assets root, so "Data/a.txt"
            // becomes streamingAssetsPath + "/Data/a.txt".
            if (isFullPath == false)
            {
                if (sourcePath.StartsWith("/", StringComparison.Ordinal) == false)
                {
                    sourcePath = "/" + sourcePath;
                }
                sourcePath = Application.streamingAssetsPath + sourcePath;
            }

            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                sourcePath = sourcePath.Replace("/", "\\");
            }
            string[] resultStringArray = new string[] { };
            bool hasError = false;
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(sourcePath);
                while (!www.isDone)
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    string tmpString = www.text;
                    // Splits on "\n" only. Files with "\r\n" endings keep a "\r" at the end of
                    // each line, and text ending in a newline yields a final empty entry.
                    // File.ReadAllLines on the other platforms produces neither.
                    resultStringArray = tmpString.Split(new string[] { "\n" }, StringSplitOptions.None);
                }
                else
                {
                    hasError = true;
                }
                www.Dispose();


            }
            else
            {
                if (File.Exists(sourcePath))
                {
                    resultStringArray = File.ReadAllLines(sourcePath);
                }
                else
                {
                    hasError = true;
                }
            }

            // Failure is reported as null, and success as an array that may be empty.
            if (hasError == false)
            {
                onFinishedCallback?.Invoke(resultStringArray);
            }
            else
            {
                onFinishedCallback?.Invoke(null);
            }
        }
        
        /// <summary>
        /// Object class 或其他類別 都應用該方法
        /// </summary>
        /// <param name="targetObject"></param>
        /// <param name="row"></param>
        private static void BindDataRowToObject(System.Object targetObject, DataRow row)
        {
            Dictionary<string, PropertyInfo> propertyDictionary = new Dictionary<string, PropertyInfo>();
            var propertyInfoList = targetObject.GetType().GetProperties();
            foreach (var propertyInfo in propertyInfoList)
            {
                propertyDictionary.Add(propertyInfo.Name.ToLower(), propertyInfo);
            }

            var rowKeys = row.Keys;
            foreach (string columnName in rowKeys)
            {
                if (row[columnName] != System.DBNull.Value)
                {
                    if (propertyDictionary.ContainsKey(columnName.ToLower()) == false)
                    {
                        continue;
                    }

                    object columnValue = row[columnName];
                    var propertyInfo = propertyDictionary[columnName.ToLower()];
                    if (columnValue != null)
                    {
                        if (propertyInfo.PropertyType != columnValue.GetType())
                        {
                            //特殊處理, 如果分派型態為Property Class Type是int但Database傳回的型態是string, 則先略過
                            if (propertyInfo.PropertyType.Equals(typeof(int)) && columnValue.GetType().Equals(typeof(string)))
                            {
                                continue;
                            }
                            columnValue = Convert.ChangeType(columnValue, propertyInfo.PropertyType);
                        }
                        propertyInfo.SetValue(targetObject, columnValue, null);
                    }
                }
            }
        }

        #endregion

        public Texture2D GetTexture2DByPath(string path, bool isEncrypted = false)
        {
            // A null or empty path, a read failure or any exception gives null, which both
            // GetImageByPath overloads treat as a miss.
            if (path == null || path == string.Empty)
            {
                return null;
            }

            try
            {
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    path = path.Replace("/", "\\");
                }

                byte[] fileBytes = File.ReadAllBytes(path);

                // The 2x2 RGB24 texture is only a starting object. LoadImage replaces its size
                // with the image's own and may change its format to match the file. Mipmaps are
                // off.
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                texture.filterMode = FilterMode.Bilinear;
                texture.LoadImage(fileBytes);

                return texture;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void CheckPermissionGranted(FrameworkConstant.PermissionType permissionType, Action<bool> permissionCallback)
        {
            StartCoroutine(CheckPermission(permissionType == FrameworkConstant.PermissionType.Camera ? UserAuthorization.WebCam : UserAuthorization.Microphone, permissionCallback));
        }

        public void AndroidOpenSettingsApp()
        {
            try
            {
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void IosOpenSettingsApp()
        {
        }

        #region Request Permission

        private IEnumerator CheckPermission(UserAuthorization permission, Action<bool> callback)
        {
            bool hasPermission = false;

            yield return Application.RequestUserAuthorization(permission);

            if (Application.HasUserAuthorization(permission))
            {
                hasPermission = true;
            }
            else
            {
                hasPermission = false;
            }

            callback(hasPermission);
        }

        #endregion

        #region Animation Method
        public void StartSingleAnim(Animator animator, string stateName, Action onAnimationFinished = null)
        {
            StartCoroutine(StartAnimCoroutine(animator, stateName, onAnimationFinished));
        }

        private IEnumerator StartAnimCoroutine(Animator animator, string stateName, Action onAnimationFinished)
        {
            // Play takes effect only on the animator's next update, so the first loop waits until
            // layer 0 actually reports the state. A name that never becomes current leaves this
            // coroutine waiting and the callback never runs.
            animator.Play(stateName);
            while (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
            {
                yield return new WaitForFixedUpdate();
            }
            // normalizedTime passes 1 once a full play of the state has elapsed, so the callback
            // runs after the first complete cycle. The check is made once per fixed-update tick.
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
            {
                yield return new WaitForFixedUpdate();
            }
            onAnimationFinished?.Invoke();
        }
        #endregion

        #region Vuforia Methods
        public void CopyVuforiaDataSetToPersistentPath(Action<bool> onFinished)
        {
            onFinished(true);
        }

        private void CopyVuforiaDataSetToPersistentPath(List<string> dataSetNameList, int currentIndex, Action<bool> onFinished)
        {
            if (currentIndex >= dataSetNameList.Count)
            {
                onFinished(true);
                return;
            }
            string dataSetName = dataSetNameList[currentIndex];
            print("Copy Vuforia Data Set : " + dataSetName);

            string sourcePath = GetVuforiaStreamingAssetFolderPath() + dataSetName + "." + FrameworkConstant.VuforiaDataSetExtension;
            string destPath = GetVuforiaPersistentPathFolderPath() + dataSetName + "." + FrameworkConstant.VuforiaDataSetExtension;

            string infoSourcePath = GetVuforiaStreamingAssetFolderPath() + dataSetName + "." + FrameworkConstant.VuforiaDataSetInfoExtension;
            string infoDestPath = GetVuforiaPersistentPathFolderPath() + dataSetName + "." + FrameworkConstant.VuforiaDataSetInfoExtension;

            Action<bool> innerOnFinished = (isSuccess) =>
            {
                if (isSuccess)
                {
                    //xml檔複製
                    Action<bool> innerOnFinished2 = (isSuccess2) =>
                    {
                        if (isSuccess2)
                        {
                            //進入下個Data Set檔庫的Copy
                            currentIndex++;
                            CopyVuforiaDataSetToPersistentPath(dataSetNameList, currentIndex, onFinished);
                        }
                        else
                        {
                            onFinished(false);
                        }
                    };

                    CopyLocalFile(infoSourcePath, infoDestPath, false, innerOnFinished2);

                }
                else
                {
                    onFinished(false);
                }
            };

            //Android的Resources在本地端是被壓成Zip(Jar)，所以要使用此種方式才能對Resources檔案做Copy
            CopyLocalFile(sourcePath, destPath, false, innerOnFinished);
        }

        private static string GetVuforiaStreamingAssetFolderPath()
        {
            return $"{Application.streamingAssetsPath}/{FrameworkConstant.VuforiaStreamingAssetFolderName}/";
        }

        private static string GetVuforiaPersistentPathFolderPath()
        {
            return $"{Application.persistentDataPath}/{FrameworkConstant.VuforiaPersistentPathFolderName}/";
        }
        #endregion

        /// <summary>
        /// Writes resultJSON to question_&lt;id&gt;.json inside the Questions folder, creating the
        /// folder first if needed. For example, id 42 gives question_42.json, and an existing file
        /// with that name is overwritten.
        /// </summary>
        public void CacheQuestionToLocal(int questionId, string resultJSON)
        {
            var path = FrameworkConstant.QuestionSavedPath;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            File.WriteAllText($"{path}/question_{questionId}.json", resultJSON);
        }

        #region Date Time
        public static string ConvertObjToJSONString(System.Object obj)
        {
            // JsonUtility serializes only public and [SerializeField] fields of a serializable
            // type.
            return JsonUtility.ToJson(obj);
        }
        /// <summary>
        /// 將DateTime轉為Unix, 單位為秒
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ConvertDateTimeToTimestampLong(DateTime dateTime)
        {
            // 621355968000000000 is the DateTime tick count of the Unix epoch, and one second is
            // 10,000,000 ticks. Integer division drops the sub-second part, so 10.7 s after the
            // epoch gives 10. ToUniversalTime treats a DateTime of Unspecified kind as local.
            return (dateTime.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
        }

        /// <summary>
        /// 將DateTime轉為Unix, 單位為毫秒
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ConvertDateTimeToTimestampMillisecondLong(DateTime dateTime)
        {
            // Scales the whole-second value, so the result is always a multiple of 1000; 10.7 s
            // after the epoch gives 10000.
            return ConvertDateTimeToTimestampLong(dateTime) * 1000;
        }

        /// <summary>
        /// 將Unix, 單位為秒轉回為DateTime
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public static DateTime ConvertTimestampLongToDateTime(long timestamp)
        {
            // The inverse of the seconds conversion, returned in the device's local time zone. For
            // example, 10 gives the epoch plus 10 seconds, expressed as local time.
            DateTime dateTime = new DateTime(timestamp * 10000000 + 621355968000000000, DateTimeKind.Utc);
            return dateTime.ToLocalTime();
        }

        /// <summary>
        /// 將Unix, 單位為毫秒轉回為DateTime
        /// </summary>
        /// <param name="timestampMillisecond"></param>
        /// <returns></returns>
        public static DateTime ConvertTimestampMillisecondLongToDateTime(long timestampMillisecond)
        {
            // Integer division drops the milliseconds before converting, so 1500 gives the epoch
            // plus 1 second.
            return ConvertTimestampLongToDateTime(timestampMillisecond / 1000);
        }
        #endregion

        public static bool IsSupportedARKit()
        {
            return false;
        }

        #region Native call
        public static void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
        #endregion

        #region Other
        /// <summary>
        /// 取得版本號碼字串
        /// </summary>
        /// <param name="isShowBuildNumber">是否顯示Build號碼</param>
        /// <returns></returns>
        public static string GetVersionNumberString(bool isShowBuildNumber = true)
        {
            return Application.version;
        }
        #endregion
    }
}
