/*
 * Fetches classroom lesson and material data through AccountManager, parses the returned
 * SimpleJSON nodes into the nested serializable classes, and downloads page images into a per-book
 * cache folder under Application.persistentDataPath. The component is a scene singleton: Awake
 * publishes it through Instance. Material details are stored in
 * GameDataCtx.ILUuidToMaterialDetailsDict, which is cleared on every store, so it only ever holds
 * the most recently loaded material. Callers must let GetMaterialDetailJson succeed first. Until
 * then, GetBookMaxPageNum and TryDownLoadAndGetPathBookDetail index that dictionary by uuid and
 * throw KeyNotFoundException. Downloads and question JSON writes are skipped whenever the target
 * file already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using static DownloadEnum;
using Dallatix.Core;

public class TextbookDownloadManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it stays null until this component has awoken; if several instances exist,
    /// the last one to run Awake replaces the earlier ones.
    /// </summary>
    public static TextbookDownloadManager Instance;
    /// <summary>
    /// Maps each resource type to the file extension used for it.
    /// </summary>
    public Dictionary<ResourceType, string> resourceTypeExtensionDict = new Dictionary<ResourceType, string>() { 
        { ResourceType.Image, ".jpg" },
        { ResourceType.Zip, ".zip" } 
    };
    /// <summary>
    /// Maps each textbook part to the name of its folder.
    /// </summary>
    public Dictionary<TextbookPart, string> textbookPartFolderPathDict = new Dictionary<TextbookPart, string>() {
        { TextbookPart.Cover, "BookCover" },
        { TextbookPart.Content, "Contents" },
        { TextbookPart.Thumbnail, "Thumbnail" },
        { TextbookPart.Whole, string.Empty }
    };

    /// <summary>
    /// Key names read from the server JSON by the nested parser constructors below; changing one
    /// changes which field every parse reads.
    /// </summary>
    private const string KEY_LEVEL = "level";
    private const string KEY_NAME = "name";
    private const string KEY_DESCRIPTION = "description";
    private const string KEY_CONTENTS = "contents";
    private const string KEY_TYPE = "type";
    private const string KEY_CONTENT = "content";
    private const string KEY_THUMBNAIL = "thumbnail";
    private const string KEY_ORDER = "order";
    private const string KEY_CONTENTLISTS = "contentLists";
    private const string KEY_IMAGENAME = "imageName";
    private const string KEY_IMAGEURL = "imageUrl";
    private const string KEY_THUMBNAILURL = "thumbnailUrl";
    private const string KEY_MATERIALLISTS = "materialLists";
    private const string KEY_UUID = "uuid";
    private const string KEY_BOOKCOVERIMAGEURL = "bookCoverImageUrl";
    private const string KEY_LESSONLISTS = "lessonLists";
    private const string KEY_ID = "id";
    private const string KEY_REMARK = "remark";
    private const string KEY_ORDERINT = "orderInt";
    private const string KEY_CHAPTERS = "chapters";

    /// <summary>
    /// Used as the folder segment between "Classroom" and the book uuid in both cache path
    /// builders.
    /// </summary>
    public const string TextbooksFolderName = "Textbooks";
    public const string BookFolderName = "Book";
    
    public string debugJson;

    /// <summary>
    /// The list of the textbook jsons.
    /// </summary>
    public List<TextbookJson> textbookJsonList = new List<TextbookJson>();

    /// <summary>
    /// The level and chapter list.
    /// </summary>
    public LevelAndChapterListJson levelAndChapterList;

    /// <summary>
    /// Store the material list JSON to ClassRoon MaterialListJsonClass
    /// </summary>
    public Dictionary<int, MaterialLists> chapterToMaterialListDict = new Dictionary<int, MaterialLists>();
    
    /// <summary>
    /// Store the material detail JSON to ClassRoom DetailJsonClass, use UUID as key 
    /// </summary>
    public Dictionary<string, MaterialDetailsJson> uuidToMaterialDetailsDict = new Dictionary<string, MaterialDetailsJson>();

    private void Awake() {
        Instance = this;
    }

    // Use this for initialization
    private void Start() {
    }

    /// <summary>
    /// Builds persistentDataPath/Cache/Classroom/Textbooks/{bookUuid}/{fileNameWithExtension}; for
    /// example uuid "abc" and "abc.json" give .../Cache/Classroom/Textbooks/abc/abc.json. Both
    /// arguments must be relative, because Path.Combine drops the earlier segments when a later
    /// argument is rooted.
    /// </summary>
    public static string GetJsonFilResourcerPath(string bookUuid, string fileNameWithExtension) {
        string bookFolderName = Path.Combine(bookUuid, fileNameWithExtension);
        string bookFolderWithTextbookFolder = Path.Combine(TextbooksFolderName, bookFolderName);
        string bookFolderWithClassroomFolder = Path.Combine("Classroom", bookFolderWithTextbookFolder);
        string cacheFolderWithBookFolder = Path.Combine("Cache", bookFolderWithClassroomFolder);

        string destPath = Path.Combine(Application.persistentDataPath, cacheFolderWithBookFolder);

        return destPath;
    }

    /// <summary>
    /// Produces exactly the same path as GetJsonFilResourcerPath, so a book's question JSON and its
    /// downloaded images share one folder.
    /// </summary>
    public static string GetTextbookResourcerPath(string bookUuid, string fileNameWithExtension) {
        string bookFolderName = Path.Combine(bookUuid, fileNameWithExtension);
        string bookFolderWithTextbookFolder = Path.Combine(TextbooksFolderName, bookFolderName);
        string bookFolderWithClassroomFolder = Path.Combine("Classroom", bookFolderWithTextbookFolder);
        string cacheFolderWithBookFolder = Path.Combine("Cache", bookFolderWithClassroomFolder);

        string destPath = Path.Combine(Application.persistentDataPath, cacheFolderWithBookFolder);

        return destPath;
    }

    /// <summary>
    /// Saves the question to json to cache.
    /// </summary>
    /// <param name="details">Question details.</param>
    /// <param name="downloadedJson">Downloaded json.</param>
    public static void SaveQuestionJsonToCache(CRMaterialQuestionDetails details, JSONNode downloadedJson) {
        // The cache file is named after the uuid, so each question has one file in its own uuid
        // folder.
        var destpath = GetJsonFilResourcerPath(details.uuid, details.uuid + ".json");
        var parentFolder = Path.GetDirectoryName(destpath);
        // The first saved copy is kept: when the file already exists, nothing is written and the
        // new JSON is not stored.
        if (!File.Exists(destpath)) {
            // CreateDirectory builds every missing level of the Cache/Classroom/Textbooks/{uuid}
            // chain in one call.
            if (!Directory.Exists(parentFolder)) {
                Directory.CreateDirectory(parentFolder);
            }
            File.WriteAllText(destpath, downloadedJson.ToString());
        }
    }

    /// <summary>
    /// Gets the bookmaxPage num.
    /// </summary>
    /// <returns>The bookmax page num.</returns>
    /// <param name="bookUuid">Book identifier.</param>
    public int GetBookMaxPageNum(string bookUuid) {
        // The page count is the number of entries in contentLists. It reads GameDataCtx rather
        // than the uuidToMaterialDetailsDict field, and it throws KeyNotFoundException unless
        // bookUuid was the last material stored by StoreMaterialDetailJsonClass.
        return GameDataCtx.ILUuidToMaterialDetailsDict[bookUuid].contentLists.Count;
    }

    /// <summary>
    /// Gets the textbook json class.
    /// </summary>
    /// <returns>The textbook json class.</returns>
    /// <param name="bookId">Book id.</param>
    public TextbookJson GetTextbookJsonClass(int bookId) {
        // Linear search over textbookJsonList that matches TextbookJson.level against bookId; the
        // first match wins, and when nothing matches an error is logged and null is returned.
        bool textbookJsonClassExist = false;
        TextbookJson textbookJsonClass = new TextbookJson();
        foreach (var tempjsonClass in textbookJsonList) {
            if (tempjsonClass.level == bookId) {
                textbookJsonClassExist = true;
                textbookJsonClass = tempjsonClass;
                break;
            }
        }
        if (!textbookJsonClassExist) {
            Debug.LogError("Do not have JSON to download textbook");
            return null;
        }
        return textbookJsonClass;
    }

    /// <summary>
    /// Gets the single material list.
    /// </summary>
    /// <returns>The single material list.</returns>
    /// <param name="chapterId">Chapter identifier.</param>
    /// <param name="uuid">Material identifier.</param>
    public MaterialLists.SingleMaterialList GetSingleMaterialList(int chapterId, string uuid) {
        // Indexing chapterToMaterialListDict throws KeyNotFoundException if the chapter's list was
        // never stored; otherwise the first entry whose uuid matches is returned, or null after
        // logging an error.
        MaterialLists.SingleMaterialList tempSingleMaterialList = new MaterialLists.SingleMaterialList();
        foreach (var singleMaterialList in chapterToMaterialListDict[chapterId].singleMaterialListList) {
            if (singleMaterialList.uuid == uuid) {
                tempSingleMaterialList = singleMaterialList;
                return tempSingleMaterialList;
            }
        }
        Debug.LogError("MaterialList Not found");
        return null;     
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init() {
    }
    /// <summary>
    /// Gets the textbook level.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFailure">On failure.</param>
    public void GetLevelAndChapterJson(Action<LevelAndChapterListJson> onSuccess, Action<AccountManager.ErrorType> onFailure) {
        // Passes both callbacks straight to AccountManager, which does the request and parsing;
        // this class stores nothing from the result.
        Singleton<AccountManager>.Instance.GetClassroomLevelAndChapterJson(onSuccess, onFailure);
    }

    /// <summary>
    /// Gets the material detail JSO.
    /// </summary>
    /// <param name="uuid">materialId</param>
    /// <param name="onSuccess">On success.</param>
    public void GetMaterialDetailJson(string uuid, Action onSuccess) {
        // The received node is serialized back to a string and parsed again inside
        // StoreMaterialDetailJsonClass.
        Action<JSONNode> onMaterialJsonSuccess = materialJson => { StoreMaterialDetailJsonClass(uuid, materialJson.ToString(), onSuccess); };
        // On any error type a network error popup is shown. Its first action hides the textbook
        // loading screen, and its second calls this method again with the same uuid and callback,
        // so retries can repeat for as long as the user keeps choosing retry.
        Action<AccountManager.ErrorType> onMaterialJsonFailure = errorType => {
            GameManager.PopupGeneralNetworkErrorPanel(false, true, "SERVER_CONNECTION_FAILED", ()=> {
                TextbookCanvasController.Instance.loadingScreen.gameObject.SetActive(false);
            },()=> {
                GetMaterialDetailJson(uuid, onSuccess);
            });
        };

        Singleton<AccountManager>.Instance.GetClassroomMaterialDetailJson(uuid, onMaterialJsonSuccess, onMaterialJsonFailure);
    }

    /// <summary>
    /// Get the material list, store to MaterialListJsonClass
    /// </summary>
    /// <param name="chapterId"></param>
    /// <param name="jsonString"></param>
    /// <param name="onSuccess"></param>
    private void StoreMaterialListJsonClass(int chapterId, string jsonString, Action onSuccess) {
        // Parses a chapter's material list and records it under chapterId before signalling
        // success.
        print("StoreMaterialListJsonClass: chapterId: " + chapterId);
        // An empty or null string stores nothing and never calls onSuccess, so the caller receives
        // no completion signal.
        if (!string.IsNullOrEmpty(jsonString)) {
            var jsonObject = JSON.Parse(jsonString);
            var tempChapterToMaterialList = new MaterialLists(jsonObject);

            // Dictionary.Add throws ArgumentException when chapterId is already present, so
            // storing the same chapter twice fails before onSuccess runs.
            chapterToMaterialListDict.Add(chapterId, tempChapterToMaterialList);
            if (onSuccess != null) {
                onSuccess();
            }
        }
    }

    /// <summary>
    /// Get the material detail, store to uuidToMaterialDetailsDict
    /// </summary>
    /// <param name="uuid"></param>
    /// <param name="jsonString"></param>
    /// <param name="onSuccess"></param>
    private void StoreMaterialDetailJsonClass(string uuid, string jsonString, Action onSuccess) {
        print("StoreMaterialDetailJsonClass: uuid: " + uuid);
        // Clearing first keeps only one material's details at a time. It also runs when jsonString
        // is empty, leaving the dictionary empty with no callback.
        GameDataCtx.ILUuidToMaterialDetailsDict.Clear();
        if (!string.IsNullOrEmpty(jsonString)) {
            print("string is not empty");
            var jsonObject = JSON.Parse(jsonString);
            var tempUuidToMaterialDetails = new MaterialDetailsJson(jsonObject);

            // Add cannot collide with an existing key here because the dictionary was just
            // cleared.
            GameDataCtx.ILUuidToMaterialDetailsDict.Add(uuid, tempUuidToMaterialDetails);
            if (onSuccess != null) {
                print("onsuccess is not null");
                onSuccess();
            }
        }
    }

    /// <summary>
    /// Initiates the download. Download the images first before use
    /// </summary>
    public void TryDownLoadAndGetPathBookDetail(string uuid, int orderNum, MaterialDetailPart materialDetailPart, Action<DownloadResultType> onFinished, out string destPath) {
        // Finds the content entry whose order equals orderNum; the first match is used, so
        // duplicate orders after it are ignored.
        bool materialDetailJsonExist = false;
        var downloadedContent = new MaterialDetailsJson.MaterialDetailContent();
        // Throws KeyNotFoundException when the details for uuid are not the ones currently stored
        // in GameDataCtx.
        foreach (var content in GameDataCtx.ILUuidToMaterialDetailsDict[uuid].contentLists) {
            if (content.order == orderNum) {
                materialDetailJsonExist = true;
                downloadedContent = content;
                break;
            }
        }

        // An out parameter must be assigned on every path. An empty destPath tells the caller no
        // entry has this order, and in that case onFinished is never invoked.
        if (!materialDetailJsonExist) {
            Debug.LogError("Do not have JSON to download detail content");
            destPath = string.Empty;
            return;
        }

        // Only Thumbnail selects thumbnailUrl; Content and Image both download imageUrl.
        string srcPath = materialDetailPart == MaterialDetailPart.Thumbnail ? downloadedContent.thumbnailUrl : downloadedContent.imageUrl;
        // The local file name is the last segment of the URL; for example, ".../p1.jpg" for uuid
        // "abc" maps to .../Textbooks/abc/p1.jpg. destPath is returned before the download
        // completes, so the file should be read only after onFinished reports its result.
        destPath = GetTextbookResourcerPath(uuid, Path.GetFileName(srcPath));
        print("~~~: imageUrl: " + Path.GetFileName(downloadedContent.imageUrl) + " thnbd: " + Path.GetFileName(downloadedContent.thumbnailUrl));
        // Page images are single files, so unzipping is turned off.
        CheckAndDownLoadResources(srcPath, destPath, false, onFinished);
    }

    /// <summary>
    /// Checks the and download resources.
    /// </summary>
    /// <returns>The and download resources.</returns>
    /// <param name="srcPath">Source path.</param>
    /// <param name="destPath">Dest path.</param>  
    /// <param name="isNeedUnzip">Is need unzip().</param>
    /// <param name="onFinished">On finished.</param>
    /// <param name="onBeforeUnzipAction">On before unzip action.</param>
    private void CheckAndDownLoadResources(string srcPath, string destPath, bool isNeedUnzip, Action<DownloadResultType> onFinished, Action onBeforeUnzipAction = null) {
        // Only existence is checked: any file already at destPath, even an incomplete one, counts
        // as downloaded.
        if (!File.Exists(destPath)) {
            Singleton<GameUtil>.instance.DownlaodFile(srcPath, destPath, isNeedUnzip, onFinished, onBeforeUnzipAction);
        }
        else {
            // An existing file reports Success synchronously, before this method returns, while a
            // real download reports later through GameUtil.
            print("File already exist: " + "srcPath: " + srcPath);
            if (onFinished != null) {
                onFinished(DownloadResultType.Success);
            }
        }
    }

    /// <summary>
    /// Parsed form of a textbook entry: its level, name and description, plus a list of ordered
    /// content items.
    /// </summary>
    [Serializable]
    public class TextbookJson {
        public int level;
        public string name;
        public string description;
        public List<TextbookContent> contents;

        public TextbookJson() {
        }

        public TextbookJson(JSONNode textBookJsonString) {
            // int.Parse on the string value throws FormatException when level is missing or not
            // numeric, which aborts the whole construction; the other parsers in this class use
            // AsInt instead.
            level = int.Parse((string)textBookJsonString[KEY_LEVEL]);
            name = (string)textBookJsonString[KEY_NAME];
            description = (string)textBookJsonString[KEY_DESCRIPTION];
            contents = new List<TextbookContent>();
            var contentsJsonArray = textBookJsonString[KEY_CONTENTS].AsArray;
            for (int i = 0; i < contentsJsonArray.Count; i++) {
                var singleContent = contentsJsonArray[i];
                var tempContent = new TextbookContent();
                tempContent.type = (string)singleContent[KEY_TYPE];
                tempContent.content = (string)singleContent[KEY_CONTENT];
                tempContent.thumbnail = (string)singleContent[KEY_THUMBNAIL];
                // order is parsed the same strict way as level, so one malformed content entry
                // aborts the whole textbook.
                tempContent.order = int.Parse((string)singleContent[KEY_ORDER]);
                contents.Add(tempContent);
            }
        }

        [Serializable]
        public class TextbookContent {
            public string type;
            public string content;
            public string thumbnail;
            public int order;

            public TextbookContent() {
            }
        }
    }
#region Levle and chapter
    [Serializable]
    public class LevelAndChapterListJson {
        public List<LessonList> lessonLists;

        public LevelAndChapterListJson() {
        }

        /// <summary>
        /// Builds the lesson list and each lesson's chapters. Only id, remark and orderInt are
        /// filled at both levels, so name, description and Chapter.materials stay null after
        /// parsing.
        /// </summary>
        public LevelAndChapterListJson(JSONNode jsonString) {
            lessonLists = new List<LessonList>();
            var lessonListsJsonArray = jsonString[KEY_LESSONLISTS].AsArray;
            for (int i = 0; i < lessonListsJsonArray.Count; i++) {
                var singleLessonListJsonNode = lessonListsJsonArray[i];
                var tempLessonList = new LessonList();
                tempLessonList.id = singleLessonListJsonNode[KEY_ID].AsInt;
                tempLessonList.remark = (string)singleLessonListJsonNode[KEY_REMARK];
                tempLessonList.orderInt = singleLessonListJsonNode[KEY_ORDERINT].AsInt;
                tempLessonList.chapters = new List<Chapter>();

                // Chapters are added in JSON array order; orderInt is stored but not used for
                // sorting here.
                var chapterJsonArray = singleLessonListJsonNode[KEY_CHAPTERS].AsArray;
                for (int j = 0; j < chapterJsonArray.Count; j++) {
                    var singleChapterJsonNode = chapterJsonArray[j];
                    var tempChapter = new Chapter();
                    tempChapter.id = singleChapterJsonNode[KEY_ID].AsInt;
                    tempChapter.remark = (string)singleChapterJsonNode[KEY_REMARK];
                    tempChapter.orderInt = singleChapterJsonNode[KEY_ORDERINT].AsInt;
                    tempLessonList.chapters.Add(tempChapter);
                }
                lessonLists.Add(tempLessonList);
            }
        }
        /// <summary>
        /// Describes one material with its uuid, name and cover image URL.
        /// </summary>
        [Serializable]
        public class ChapterMaterial {
            public string uuid;
            public string name;
            public string bookCoverImageUrl;

            public ChapterMaterial() {
            }
        }

        [Serializable]
        public class Chapter {
            public string name;
            public string description;
            public int id;
            public string remark;
            public int orderInt;
            public List<ChapterMaterial> materials;

            public Chapter() {
            }
        }
        [Serializable]
        public class LessonList {
            public int id;
            public string name;
            public string remark;
            public int orderInt;
            public List<Chapter> chapters;

            public LessonList() {
            }
        }
    }
#endregion
#region Material
    /// <summary>
    /// Parsed form of one chapter's material list, as stored in chapterToMaterialListDict.
    /// </summary>
    [Serializable]
    public class MaterialLists {
        public List<SingleMaterialList> singleMaterialListList;

        public MaterialLists() {
        }

        public MaterialLists(JSONNode jsonString) {
            singleMaterialListList = new List<SingleMaterialList>();

            var singleMaterialListJsonArray = jsonString[KEY_MATERIALLISTS].AsArray;
            for (int i = 0; i < singleMaterialListJsonArray.Count; i++) {
                var singleMaterialListJson = singleMaterialListJsonArray[i];
                var tempSingleMaterialList = new SingleMaterialList();
                tempSingleMaterialList.uuid = (string)singleMaterialListJson[KEY_UUID];
                tempSingleMaterialList.name = (string)singleMaterialListJson[KEY_NAME];
                tempSingleMaterialList.bookCoverImageUrl = (string)singleMaterialListJson[KEY_BOOKCOVERIMAGEURL];
                // The cover file name is derived from the URL's last segment, for example
                // ".../cover.png" gives "cover.png".
                tempSingleMaterialList.coverImageName = Path.GetFileName(tempSingleMaterialList.bookCoverImageUrl);
                singleMaterialListList.Add(tempSingleMaterialList);
            }
        }
        [Serializable]
        public class SingleMaterialList {
            public string uuid;
            public string name;
            public string bookCoverImageUrl;
            public string coverImageName;

            public SingleMaterialList() {
            }
        }
    }
#endregion
#region detail
    /// <summary>
    /// Parsed material detail; each contentLists entry is one page, so its count is the book's page
    /// count.
    /// </summary>
    [Serializable]
    public class MaterialDetailsJson {
        public List<MaterialDetailContent> contentLists;

        public MaterialDetailsJson() {
        }

        public MaterialDetailsJson(JSONNode materialDetailJsonString) {
            contentLists = new List<MaterialDetailContent>();

            var contentListsJsonArray = materialDetailJsonString[KEY_CONTENTLISTS].AsArray;
            for (int i = 0; i < contentListsJsonArray.Count; i++) {
                var singleContentJson = contentListsJsonArray[i];
                var tempContent = new MaterialDetailContent();

                // The order read here is the value TryDownLoadAndGetPathBookDetail matches against
                // orderNum when choosing a page.
                tempContent.order = singleContentJson[KEY_ORDER].AsInt;
                tempContent.type = (string)singleContentJson[KEY_TYPE];
                tempContent.content = (string)singleContentJson[KEY_CONTENT];
                tempContent.imageUrl = (string)singleContentJson[KEY_IMAGEURL];
                // Only imageUrl gets a derived file name; the thumbnail's file name is computed
                // from thumbnailUrl at download time.
                tempContent.imageName = Path.GetFileName(tempContent.imageUrl);
                tempContent.thumbnailUrl = (string)singleContentJson[KEY_THUMBNAILURL];
                contentLists.Add(tempContent);
            }
        }

        [Serializable]
        public class MaterialDetailContent {
            public int order;
            public string type;
            public string content;
            public string imageUrl;
            public string imageName;
            public string thumbnailUrl;

            public MaterialDetailContent() {
            }
        }
    }

    #endregion

    /// <summary>
    /// Chooses which URL of a page is downloaded; only Thumbnail differs from the others in
    /// TryDownLoadAndGetPathBookDetail.
    /// </summary>
    public enum MaterialDetailPart {
        Content = 1,
        Image = 2,
        Thumbnail = 3,
    }

    /// <summary>
    /// Key type of resourceTypeExtensionDict.
    /// </summary>
    public enum ResourceType {
        Image = 1,
        Zip = 2
    }
    /// <summary>
    /// Key type of textbookPartFolderPathDict.
    /// </summary>
    public enum TextbookPart {
        Cover = 0,
        Content = 1,
        Thumbnail = 2,
        Whole = 3
    }
}
