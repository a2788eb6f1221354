/*
 * Prepares the bundled streaming assets when the app starts: first the two local databases
 * (copied from StreamingAssets and brought up to date by their SQL update scripts), then the
 * project's own part from the subclass. onFinished gets whether every step succeeded.
 */
using System;
using System.Collections;
using UnityEngine;
using Dallatix.Database;

public abstract class StreamingAssetsHandlerBase : MonoBehaviour
{
    /// <summary>
    /// Starts true; the project part sets it to false when one of its copies fails.
    /// </summary>
    protected bool IsHandleStreamingAssetsSuccess = true;

    public StreamingAssetsHandlerBase() { }

    public void HandleStreamingAssets(Action<bool> onFinished)
    {
        StartCoroutine(HandleStreamingAssetsCoroutine(onFinished));
    }

    private IEnumerator HandleStreamingAssetsCoroutine(Action<bool> onFinished)
    {
        IsHandleStreamingAssetsSuccess = true;
        DBCommonManager.InitDB();
        while (DBCommonManager.GetCurrentDBStatus() == DBEnum.DBStatus.NotReady)
        {
            yield return null;
        }

        if (DBCommonManager.GetCurrentDBStatus() == DBEnum.DBStatus.Failed)
        {
            IsHandleStreamingAssetsSuccess = false;
        }
        else
        {
            yield return StartCoroutine(HandleProjectStreamingAssets());
        }

        if (onFinished != null)
        {
            onFinished(IsHandleStreamingAssetsSuccess);
        }
    }

    protected abstract IEnumerator HandleProjectStreamingAssets();
}
