/*
 * Fetches images and files and keeps them under Application.persistentDataPath. DownloadImage runs
 * two chained coroutines: SaveImage downloads GameConfig.BaseURL plus a relative path, then
 * SaveFileToPath writes the texture as PNG to persistentDataPath plus the same path. One string
 * therefore names both the server resource and the cached file. GetImageByPath later turns such a
 * cached file into a Sprite, and ShowImageByURL builds one straight from a download.
 */
using Dallatix;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DownloadManager : Singleton<DownloadManager> 
{
    public enum DownloadReturnType { Success = 0, Failure = 1 };

    public DownloadManager(){}

    /// <summary>
    /// Normal download image
    /// </summary>
    /// <param name="path">The server URL path</param>
    public void DownloadImage(string path)
    {
        StartCoroutine(SaveImage(path));
    }

    /// <summary>
    /// Copy Local files to persistenDataPath
    /// </summary>
    /// <param name="sourcePath"></param>
    /// <param name="targetPath"></param>
    /// <param name="onFinished">Call back function with the result of the copy</param>
    public static IEnumerator CopyLocalFolder(string sourcePath, string targetPath, System.Action<DownloadReturnType> onFinished) {
        Debug.Log("sourcePath:::" + sourcePath);

        // A source containing :// is read through WWW and its bytes are written to targetPath; any
        // other existing path is copied with File.Copy, overwriting the target. Every branch calls
        // onFinished exactly once.
        if (sourcePath.Contains("://"))
        {
            WWW www = new WWW(sourcePath);
            www.threadPriority = ThreadPriority.Low;
            
            while (!www.isDone){
                yield return null;
            }
            if (string.IsNullOrEmpty(www.error)){
                File.WriteAllBytes(targetPath, www.bytes);
                onFinished(DownloadReturnType.Success);
            }
            else{
                onFinished(DownloadReturnType.Failure);
            }
            www.Dispose();
        }
        else if (File.Exists(sourcePath)){
            File.Copy(sourcePath, targetPath, true);
            onFinished(DownloadReturnType.Success);

        }else{
            onFinished(DownloadReturnType.Failure);
        }
    }

    IEnumerator SaveImage(string path) {

        string url = GameConfig.BaseURL + path;
        print("url:::" + url);

        using (WWW www = new WWW(url)) {
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                StartCoroutine(SaveFileToPath(www.texture, path));
            }
        }
    }

    /// <summary>
    /// Save file to persistentDataPath
    /// </summary>
    /// <param name="tex">Texture2D</param>
    /// <param name="path">Server url path</param>
    private IEnumerator SaveFileToPath(Texture2D tex, string path){

        // Only the images folder is created, so a path such as /images/cat.png lands in
        // persistentDataPath/images/cat.png; any deeper folder in the path has to exist already.
        string directoryPath = Application.persistentDataPath + "/images";
        if (!System.IO.Directory.Exists(directoryPath))
        {
            System.IO.Directory.CreateDirectory(directoryPath);
        }
        print(directoryPath);

        string saveToURL = Application.persistentDataPath + path;

        print("filename:::" + saveToURL);


        StreamWriter writer = new StreamWriter(saveToURL);
        BinaryWriter bWriter = new BinaryWriter(writer.BaseStream);
        bWriter.Write(tex.EncodeToPNG());
        bWriter.Close();
        writer.Close();

        // All writing finishes synchronously above; the single yield only makes this a coroutine.
        yield return null;

    }

    public Sprite GetImageByPath(string path)
    {
        if (File.Exists(path)) {
            byte[] bytes = File.ReadAllBytes(path);
            // The 2x2 size is a placeholder that LoadImage resizes to the decoded image; the
            // sprite pivots at its center with one pixel per unit.
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            texture.filterMode = FilterMode.Trilinear;
            texture.LoadImage(bytes);
            Sprite temp = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height),Vector2.one * 0.5f,1);
            return temp;
        }
        return null;
    }

    public IEnumerator ShowImageByURL(string url,System.Action<Sprite> onFinished)
    {
        using (WWW www = new WWW(url)) {
            yield return www;

            Sprite temp = Sprite.Create(www.texture, new Rect(0,0,www.texture.width,www.texture.height), Vector2.one * 0.5f, 1);
            if (onFinished != null) {
                onFinished(temp);
            }

        }
    }
}
