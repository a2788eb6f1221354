/*
 * Works out which downloadable assets are out of date and then downloads and installs them one at
 * a time, reporting overall success through a callback. ResetNeedUpdateItemList walks a JSON
 * description of available assets for every asset type, builds an UpdateItem for each entry and
 * keeps only those whose checksum differs from the one stored through APICallHandler.
 * UpdateNeedUpdateItems then starts a coroutine that copies that list and, for each item, starts a
 * download through GameUtil, polls its progress every fixed update and waits until the download
 * callback has run. Only after an item's post-update action succeeds is its new checksum saved,
 * and the first failure stops the remaining items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Dallatix.Core;

namespace Dallatix.Networking
{
    /// <summary>
    /// Subclasses supply the per-asset-type details (JSON node name and shape, extra keys,
    /// destination path, unzip flag, install step), while this base class owns the checking and
    /// sequential update flow.
    /// </summary>
    public abstract class DownloadAssetManagerBase : MonoBehaviour
    {
        protected abstract string GetAssetTypeNameString(DownloadEnum.DownloadAssetType assetType); //API에서 쓰는 string

        public enum NodeTypeOnAPI
        {
            JSONObject,
            JSONArray
        }

        protected abstract NodeTypeOnAPI GetNodeTypeOnAPI(DownloadEnum.DownloadAssetType assetType);

        protected abstract string GetNodeNameOnAPI(DownloadEnum.DownloadAssetType assetType);

        protected abstract List<string> GetAdditionalInfoKeyList(DownloadEnum.DownloadAssetType assetType);

        protected abstract string ConvertAdditionalInfoToString(DownloadEnum.DownloadAssetType assetType, Dictionary<string, object> additionalInfoDict);

        protected abstract string GetItemDestPath(UpdateItem item);

        protected abstract bool GetIsNeedUnzip(UpdateItem item);

        protected abstract bool PostUpdateAction(UpdateItem item);


        protected List<UpdateItem> needUpdateItemList = new List<UpdateItem>();

        /// <summary>
        /// Rebuilds the pending list from scratch; a null argument leaves it empty. Every value of
        /// DownloadAssetType is visited, and its node is read either as one object holding a single
        /// asset or as an array holding one asset per element.
        /// </summary>
        public void ResetNeedUpdateItemList(SimpleJSON.JSONNode needUpdateItemsInfo)
        {
            print("Start ResetNeedUpdateItemList");
            needUpdateItemList.Clear();

            if (needUpdateItemsInfo != null)
            {
                foreach (DownloadEnum.DownloadAssetType assetType in Enum.GetValues(typeof(DownloadEnum.DownloadAssetType)))
                {
                    string nodeName = GetNodeNameOnAPI(assetType);
                    NodeTypeOnAPI nodeType = GetNodeTypeOnAPI(assetType);
                    if (nodeType == NodeTypeOnAPI.JSONObject)
                    {
                        SimpleJSON.JSONNode assetInfoNode = needUpdateItemsInfo[nodeName];

                        if (assetInfoNode != null)
                        {
                            SimpleJSON.JSONClass infoJsonClass = assetInfoNode.AsObject;

                            if (infoJsonClass != null)
                            {
                                CheckAndAddNeedUpdateItem(assetType, infoJsonClass);
                            }
                        }
                    }
                    else if (nodeType == NodeTypeOnAPI.JSONArray)
                    {
                        SimpleJSON.JSONNode assetInfoArrayNode = needUpdateItemsInfo[nodeName];

                        if (assetInfoArrayNode != null)
                        {
                            SimpleJSON.JSONArray infoJsonArray = assetInfoArrayNode.AsArray;

                            foreach (SimpleJSON.JSONNode detailsNode in infoJsonArray)
                            {
                                if (detailsNode != null)
                                {
                                    CheckAndAddNeedUpdateItem(assetType, detailsNode);
                                }
                            }
                        }
                    }
                }
            }

            print("Finished ResetNeedUpdateItemList. Current count of NeedUpdateItem : " + needUpdateItemList.Count);
        }

        /// <summary>
        /// An item is queued only when GetIsLatestVersion reports false, so entries with no stored
        /// checksum are queued too.
        /// </summary>
        private void CheckAndAddNeedUpdateItem(DownloadEnum.DownloadAssetType assetType, SimpleJSON.JSONNode detailsNode)
        {
            UpdateItem item = CreateUpdateItem(assetType, detailsNode);

            bool isLatestVersion = GetIsLatestVersion(item);
            if (isLatestVersion == false)
            {
                needUpdateItemList.Add(item);
            }
        }

        /// <summary>
        /// Reads checksum, url and size from the node, then copies each extra key the subclass
        /// names into the item; those extra values are the JSON nodes themselves, stored as object.
        /// </summary>
        private UpdateItem CreateUpdateItem(DownloadEnum.DownloadAssetType assetType, SimpleJSON.JSONNode detailsNode)
        {
            List<string> additionalInfoKeyList = GetAdditionalInfoKeyList(assetType);

            string itemChecksum = (string)(detailsNode["checksum"]);
            string itemUrl = (string)(detailsNode["url"]);
            int itemSize = detailsNode["size"].AsInt;
            UpdateItem item = new UpdateItem(assetType, itemChecksum, itemUrl, itemSize);

            if (additionalInfoKeyList != null)
            {
                foreach (string key in additionalInfoKeyList)
                {
                    object value = detailsNode[key];
                    item.AddAdditionalInfo(key, value);
                }
            }
            return item;
        }

        /// <summary>
        /// One asset to download: where it comes from, the checksum it should end up with, its size
        /// in bytes, and the extra fields used to identify it when checksums are read or saved.
        /// </summary>
        public class UpdateItem
        {
            public UpdateItem(DownloadEnum.DownloadAssetType assetType, string checksum, string url, int size)
            {
                this.assetType = assetType;
                this.checksum = checksum;
                this.url = url;
                this.size = size;
                this.additionalInfoDict = new Dictionary<string, object>();
            }
            public DownloadEnum.DownloadAssetType assetType;
            public string checksum;
            public string url;
            public int size;
            public Dictionary<string, object> additionalInfoDict;

            /// <summary>
            /// Replaces any existing value under the same key, so if a key appears twice in the key
            /// list the last value read is kept.
            /// </summary>
            public void AddAdditionalInfo(string additionalInfoKey, object value)
            {
                if (additionalInfoDict.ContainsKey(additionalInfoKey))
                {
                    additionalInfoDict.Remove(additionalInfoKey);
                }
                additionalInfoDict.Add(additionalInfoKey, value);
            }
        }

        /// <summary>
        /// Snapshot of the pending items taken when an update run starts, so the run works through
        /// a fixed list even if the pending list is rebuilt meanwhile.
        /// </summary>
        protected List<UpdateItem> updatingItemList = new List<UpdateItem>();

        public int GetNeedUpdateItemsCount()
        {
            return needUpdateItemList.Count;
        }

        /// <summary>
        /// Only one run may be active; a second call while isUpdating is true reports false at once
        /// and leaves the running coroutine untouched.
        /// </summary>
        public void UpdateNeedUpdateItems(System.Action<bool> onFinished)
        {
            if (isUpdating == true)
            {
                Debug.Log("It is already updating something. Please wait until previous update finished and try again.");
                if (onFinished != null) onFinished.Invoke(false);
            }
            else
            {
                StartCoroutine(StartUpdateAllItems(onFinished));
            }
        }

        protected bool isUpdating = false;
        private bool isUpdateFailed = false;


        /// <summary>
        /// Progress state of the current run, reset by InitUpdateFlowStatus. The index stays at -1
        /// until a run starts; after a run it equals the item count on success or points at the
        /// item that failed, e.g. 1 when the second of three items fails.
        /// </summary>
        private int currentUpdatingItemIndex = -1;
        private int currentDownloadRequestId = -1;
        private float currentDownloadProgress = -1;
        /// <summary>
        /// The download flag becomes true when the download ends or just before unzipping begins,
        /// while the update flag becomes true only after the download callback has finished its
        /// result handling, so the coroutine waits on them in that order.
        /// </summary>
        private bool isCurrentUpdatingItemDownloadFinished = true;
        private bool isCurrentUpdatingItemUpdateFinished = true;

        /// <summary>
        /// Start update item with sequential iteration. When download progress reached 1(100 percent), device try to unzip/copy as sub-coroutine and go to next update item
        /// </summary>        
        private IEnumerator StartUpdateAllItems(System.Action<bool> onFinished)
        {
            Debug.Log("Start to update all need update items");

            InitUpdateFlowStatus();
            isUpdating = true;
            // The flags are reset before isUpdating is set and the snapshot is taken, so progress
            // getters never show values left over from a previous run.
            updatingItemList.AddRange(needUpdateItemList);
            currentUpdatingItemIndex = 0;            

            while (currentUpdatingItemIndex < updatingItemList.Count)
            {
                StartUpdateItem(updatingItemList[currentUpdatingItemIndex]);
                // Waits one fixed update so the request id from StartUpdateItem is in place before
                // progress is polled.
                yield return new WaitForFixedUpdate();

                while (isCurrentUpdatingItemDownloadFinished == false)
                {
                    currentDownloadProgress = GameUtil.Instance.GetDownloadProgress(currentDownloadRequestId);

                    yield return new WaitForFixedUpdate();
                }

                // Reads progress once more after the download ends so callers see the final value
                // rather than the last polled one.
                currentDownloadProgress = GameUtil.Instance.GetDownloadProgress(currentDownloadRequestId);

                // A failure reported by the download callback ends the run here before waiting on
                // the install step.
                if (isUpdateFailed == true)
                {
                    break;
                }

                // Covers the unzip and post-update phase, which can still be running after the
                // download flag has been set by the before-unzip callback.
                while (isCurrentUpdatingItemUpdateFinished == false)
                {
                    yield return new WaitForFixedUpdate();
                }

                if (isUpdateFailed == true)
                {
                    break;
                }

                currentUpdatingItemIndex++;//Go to Next Item
            }

            isUpdating = false;
            Debug.Log("Finish to update all need update items : isSuccess : " + !isUpdateFailed);

            // The callback receives true only when no item failed; an empty list also counts as
            // success.
            if (onFinished != null) onFinished.Invoke(!isUpdateFailed);
        }

        public float GetCurrentDownloadProgress()
        {
            return currentDownloadProgress;
        }

        public int GetCurrentUpdatingItemIndex()
        {
            return currentUpdatingItemIndex;
        }

        /// <summary>
        /// Sums byte sizes of the pending items and truncates to whole megabytes, e.g. 5,242,880
        /// bytes gives 5 and 1,500,000 bytes gives 1.
        /// </summary>
        public int GetTotalUpdateItemSize()
        {
            int totalSize = 0;
            foreach (UpdateItem item in needUpdateItemList)
            {
                totalSize += item.size;
            }
            int mbSize = (int)(totalSize / (1024f * 1024f));
            return mbSize;
        }

        private void InitUpdateFlowStatus()
        {
            updatingItemList.Clear();
            currentUpdatingItemIndex = -1;
            currentDownloadRequestId = -1;
            currentDownloadProgress = -1;
            isCurrentUpdatingItemDownloadFinished = true;
            isCurrentUpdatingItemUpdateFinished = true;
            isUpdateFailed = false;
        }

        /// <summary>
        /// Both flags are cleared before the download starts so the coroutine's wait loops block
        /// until the callbacks set them again.
        /// </summary>
        private void StartUpdateItem(UpdateItem item)
        {
            isCurrentUpdatingItemDownloadFinished = false;
            isCurrentUpdatingItemUpdateFinished = false;

            // Runs when GameUtil reports the result; the failure flag is set before the update
            // flag so the coroutine sees the failure as soon as it stops waiting.
            Action<DownloadEnum.DownloadResultType> downloadFinishedAction = delegate (DownloadEnum.DownloadResultType resultType)
            {
                isCurrentUpdatingItemDownloadFinished = true;
                switch (resultType)
                {
                    case DownloadEnum.DownloadResultType.Success:
                        
                        // The checksum is stored only when the subclass's install step returns
                        // true, so an item that fails to install is checked again on the next
                        // rebuild.
                        isUpdateFailed = !PostUpdateAction(item);
                        if (isUpdateFailed == false) UpdateChecksum(item);
                        break;
                    case DownloadEnum.DownloadResultType.Failure:
                    case DownloadEnum.DownloadResultType.DuplicateRequestId:
                    case DownloadEnum.DownloadResultType.ForceStopped:
                        isUpdateFailed = true;
                        break;
                }

                // Set for every result type, which releases the coroutine's second wait loop.
                isCurrentUpdatingItemUpdateFinished = true;
            };

            // Lets the coroutine stop polling progress once the data has arrived, while unzipping
            // still continues before the result callback fires.
            Action onBeforeUnzipAction = delegate
            {
                isCurrentUpdatingItemDownloadFinished = true;      
            };

            DownloadUpdateItem(item
               , downloadFinishedAction
               , onBeforeUnzipAction);
        }       

        private void DownloadUpdateItem(UpdateItem item, Action<DownloadEnum.DownloadResultType> onFinished, Action onBeforeUnzipAction)
        {
            string sourcePath = item.url;
            string destPath = GetItemDestPath(item);
            bool isNeedUnzip = GetIsNeedUnzip(item);
            Debug.Log("Start download update item : \nsourcePath : " + sourcePath + "\ndestPath : " + destPath + "\nisNeedUnzip : " + isNeedUnzip);
            // The returned id is what the coroutine passes to GetDownloadProgress while this item
            // downloads.
            currentDownloadRequestId = GameUtil.Instance.DownlaodFile(sourcePath, destPath, isNeedUnzip, onFinished, onBeforeUnzipAction);
        }


        /// <summary>
        /// Looks up the stored checksum under the asset type name and the string form of the item's
        /// extra fields, so two items of the same type with different extra fields are tracked
        /// separately.
        /// </summary>
        private bool GetIsLatestVersion(UpdateItem details)
        {
            String assetTypeName = GetAssetTypeNameString(details.assetType);
            string assetDetails = ConvertAdditionalInfoToString(details.assetType, details.additionalInfoDict);
            string curChecksum = APICallHandler.Instance.GetAssetChecksum(assetTypeName, assetDetails);
            // A missing stored checksum counts as out of date, as does any mismatch.
            if (curChecksum != null && curChecksum == details.checksum)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the item's checksum under the same type name and extra-field string that
        /// GetIsLatestVersion reads, so the next rebuild treats the item as current.
        /// </summary>
        private void UpdateChecksum(UpdateItem details)
        {
            string assetTypeName = GetAssetTypeNameString(details.assetType);
            string checksum = details.checksum;
            string assetDetails = ConvertAdditionalInfoToString(details.assetType, details.additionalInfoDict);
            APICallHandler.Instance.AddOrUpdateAssetChecksum(assetTypeName, checksum, assetDetails);
        }

       

    }
}
