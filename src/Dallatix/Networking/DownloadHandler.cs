/*
 * Runs file downloads as coroutines on this MonoBehaviour and tracks each one by an integer
 * request id. DownloadFile takes the next id from a counter, starts the coroutine and returns the
 * id at once. Callers then poll GetDownloadProgress with that id or pass it to ForceStopDownload.
 * On each frame the coroutine checks the stop list, then network reachability, then records
 * progress. When the request completes, the coroutine writes the bytes to the destination path and
 * calls the finish callback with the result. All running downloads share the id list, the stop
 * list and the progress map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;


namespace Dallatix.Networking
{
    public class DownloadHandler : MonoBehaviour {

        private Dictionary<int, float> downloadProgressDict = new Dictionary<int, float>();
        /// <summary>
        /// Ids of downloads currently in flight; ForceStopDownloadAll copies its ids from here.
        /// </summary>
        private List<int> downloadingRequestIdList = new List<int>();
        /// <summary>
        /// Ids marked for stopping. An entry is consumed only when a running download with that id
        /// checks the list on its next frame.
        /// </summary>
        private List<int> forceStopDownloadRequestIdList = new List<int>();
        /// <summary>
        /// Starts at -1 so the first id handed out is 0.
        /// </summary>
        private int largestDownloadRequestId = -1;

        private object generateIdLockObj = new object();

        private object downloadingRequestIdListLockObj = new object();


        //----------------- ** handle download methods ------------------------
        public int DownloadFile(string sourcePath, string destPath, Action<DownloadEnum.DownloadResultType> onFinished) {
            int downloadRequestId = GenerateDownloadRequestId();
            StartCoroutine(DownloadFileWithRequestId(sourcePath, destPath, downloadRequestId, onFinished));
            return downloadRequestId;
        }

        /// <summary>
        /// Returns -1 when no progress is recorded for the id: an unknown id, a download that
        /// finished before any progress was stored, or an entry already removed by the ten-second
        /// cleanup.
        /// </summary>
        public float GetDownloadProgress(int downloadRequestId) {
            if (!downloadProgressDict.ContainsKey(downloadRequestId)) {
                return -1.0f;
            }

            return downloadProgressDict[downloadRequestId];
        }

        /// <summary>
        /// Only marks the id. The download sees the mark on its next frame, disposes its request
        /// and reports ForceStopped.
        /// </summary>
        public void ForceStopDownload(int downloadRequestId) {
            if (!forceStopDownloadRequestIdList.Contains(downloadRequestId)) {
                forceStopDownloadRequestIdList.Add(downloadRequestId);
            }
        }

        /// <summary>
        /// May add ids that are already marked; IsNeedForceStopDownload removes every copy when it
        /// consumes them.
        /// </summary>
        public void ForceStopDownloadAll() {
            forceStopDownloadRequestIdList.AddRange(downloadingRequestIdList);
        }
        //----------------- handle download methods ** ------------------------



        private int GenerateDownloadRequestId() {
            lock (generateIdLockObj) {
                ++largestDownloadRequestId;
                return largestDownloadRequestId;
            }
        }

        private IEnumerator DownloadFileWithRequestId(string sourcePath, string destPath, int downloadRequestId, Action<DownloadEnum.DownloadResultType> onFinished) {
            // Every exit path goes through this wrapper. A DuplicateRequestId result skips the
            // cleanup, because that id belongs to the download that is already running.
            Action<DownloadEnum.DownloadResultType> onProgressFinished = delegate (DownloadEnum.DownloadResultType resultType) {
                if (resultType != DownloadEnum.DownloadResultType.DuplicateRequestId) {
                    downloadingRequestIdList.Remove(downloadRequestId);
                    StartCoroutine(RemoveDownloadProgress(downloadRequestId, 10.0f));
                }

                if (onFinished != null) {
                    onFinished(resultType);
                }
            };


            lock (downloadingRequestIdListLockObj) {
                if (downloadingRequestIdList.Contains(downloadRequestId)) {
                    onProgressFinished(DownloadEnum.DownloadResultType.DuplicateRequestId);
                    yield break;
                }

                downloadingRequestIdList.Add(downloadRequestId);
            }

            // create folder if not exist
            string folderPath = Path.GetDirectoryName(destPath);
            // Creating the folder first means the File.WriteAllBytes call below can write into a
            // path whose folders did not exist yet.
            if (!Directory.Exists(folderPath)) {
                Directory.CreateDirectory(folderPath);
            }

            bool isForceStopped = false;
            WWW www = new WWW(sourcePath);

            www.threadPriority = ThreadPriority.Low;

            // The loop runs once per frame. Both abort branches end it by setting www to null, and
            // the null check after the loop tells an abort apart from a finished request.
            while (www != null && !www.isDone) {
                // handle if force stop download
                if (IsNeedForceStopDownload(downloadRequestId)) {
                    www.Dispose();
                    www = null;

                    isForceStopped = true;
                } else if (!CheckNetwork()) {
                    // handle if there is no internet
                    www.Dispose();
                    www = null;
                } else {
                    UpdateDownloadProgress(downloadRequestId, www.progress);
                }

                yield return null;
            }

            // do not have internet or www.isDone is false
            if (www == null) {
                if (isForceStopped) {
                    onProgressFinished(DownloadEnum.DownloadResultType.ForceStopped);
                } else {
                    onProgressFinished(DownloadEnum.DownloadResultType.Failure);
                }

                yield break;
            }

            // A completed request with a non-empty error reports Failure and writes nothing to
            // destPath.
            if (string.IsNullOrEmpty(www.error)) {
                Debug.Log("Downloaded file name = " + sourcePath);

                Debug.Log("Start WriteAllBytes to : " + destPath);
                // File.WriteAllBytes replaces any existing file at destPath.
                File.WriteAllBytes(destPath, www.bytes);
                Debug.Log("Finish WriteAllBytes to : " + destPath);

                onProgressFinished(DownloadEnum.DownloadResultType.Success);
            } else {
                onProgressFinished(DownloadEnum.DownloadResultType.Failure);
            }

            www.Dispose();
            yield break;
        }

        //----------------- ** others ------------------------
        private bool IsNeedForceStopDownload(int downloadRequestId) {
            // RemoveAll clears every copy of the id, so repeated ForceStopDownloadAll calls leave
            // no stale entries for it.
            if (forceStopDownloadRequestIdList.Contains(downloadRequestId)) {
                // remove all same requestId
                forceStopDownloadRequestIdList.RemoveAll((item) => item == downloadRequestId);

                return true;
            }

            return false;
        }

        /// <summary>
        /// NotReachable is the only state that returns false. A loss of connectivity mid-download
        /// therefore ends it with Failure.
        /// </summary>
        private bool CheckNetwork() {
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
                return true;
            }

            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
                return true;
            }

            return false;
        }

        private void UpdateDownloadProgress(int downloadRequestId, float downloadProgress) {
            if (!downloadProgressDict.ContainsKey(downloadRequestId)) {
                downloadProgressDict.Add(downloadRequestId, downloadProgress);
            } else {
                downloadProgressDict[downloadRequestId] = downloadProgress;
            }
        }

        /// <summary>
        /// The delay keeps the last progress value readable for ten seconds after the finish
        /// callback has run.
        /// </summary>
        private IEnumerator RemoveDownloadProgress(int downloadRequestId, float delayTime) {
            yield return new WaitForSeconds(delayTime);

            downloadProgressDict.Remove(downloadRequestId);
        }
    }
}
