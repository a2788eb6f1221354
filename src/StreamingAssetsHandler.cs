/*
 * Copies bundled game content from StreamingAssets to local storage on startup. Each step waits on
 * a callback by yielding once per frame until a flag flips. It first reads the bundled
 * stage-images checksum and compares it with the one stored through APICallHandler. Only when the
 * stored checksum is missing or different does it copy the stage-images zip and then store the new
 * checksum. In LearningCenter mode it next asks LCLevelManager whether level data must be copied,
 * copies it if so, and records per-file checksums. Any copy failure sets
 * IsHandleStreamingAssetsSuccess to false and ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;


using Dallatix.Core;

public class StreamingAssetsHandler : StreamingAssetsHandlerBase {
    public StreamingAssetsHandler() : base() { }

    protected override IEnumerator HandleProjectStreamingAssets() {
        /* handle project specific streaming assets start */

        bool isStageImagesCopyfinished = false;
        bool isLevelDetailsCopyFinished = false;

        bool isStageImagesChecksumReadFinished = false;

        bool isStageImagesNeedUpdate = false;

        bool isFailedAndBreak = false;

        string latestStageImagesChecksum = string.Empty;

        // A missing or empty checksum file, or a blank first line, leaves isStageImagesNeedUpdate
        // false, so the copy is skipped as if the images were current. Only the first line of the
        // file is used.
        System.Action<string[]> onReadStageImagesChecksumFileFinished = delegate (string[] textArray) {
            if (textArray == null || textArray.Length < 1) {
                isStageImagesChecksumReadFinished = true;
                UnityEngine.Debug.LogError("Fail to insert StageImagesChecksum. checksum file does not exist : " + GameDataConstant.StreamingAssetsStageImagesChecksumFilePath);
                return;
            }

            latestStageImagesChecksum = textArray[0].Trim();

            if (latestStageImagesChecksum != string.Empty) {
                string currentStageImagesChecksum = APICallHandler.Instance.GetStageImagesChecksum();

                // A null stored checksum means none has been recorded yet, which is treated the
                // same as a mismatch.
                if (currentStageImagesChecksum == null) {
                    UnityEngine.MonoBehaviour.print("Current StageImages checksum not exist, need to copy StageImages");
                    isStageImagesNeedUpdate = true;
                } else if (currentStageImagesChecksum != latestStageImagesChecksum) {
                    UnityEngine.MonoBehaviour.print("Not latest version, need to update StageImages");
                    isStageImagesNeedUpdate = true;
                }
            }

            isStageImagesChecksumReadFinished = true;
        };
        Dallatix.Core.GameUtil.Instance.ReadStreamingAssetFile(GameDataConstant.StreamingAssetsStageImagesChecksumFilePath, true, onReadStageImagesChecksumFileFinished);

        while (!isStageImagesChecksumReadFinished) {
            yield return null;
        }

        if (isStageImagesNeedUpdate) {
            UnityEngine.MonoBehaviour.print("GameDataConstant.StreamingAssetsStageImagesZipPath :: " + GameDataConstant.StreamingAssetsStageImagesZipPath);


            System.Action<bool> onStageImagesZipCopyToPersistantStorageFinished = delegate (bool isSuccess) {
                if (isSuccess) {
                    // The checksum is stored only after a successful copy. A failed copy leaves
                    // the old value, so the next startup compares again and retries the copy.
                    APICallHandler.Instance.AddOrUpdateStageImagesChecksum(latestStageImagesChecksum);

                    UnityEngine.MonoBehaviour.print("StageImages copy finished");
                    isStageImagesCopyfinished = true;
                } else {
                    isFailedAndBreak = true;
                }
            };
            GameUtil.Instance.CopyLocalFile(GameDataConstant.StreamingAssetsStageImagesZipPath, 
                                       GameDataConstant.LocalStageImagesAfterUnZipFolderPath, 
                                       true, onStageImagesZipCopyToPersistantStorageFinished);
        } else {
            UnityEngine.MonoBehaviour.print("StageImages are already the newest ones");
            isStageImagesCopyfinished = true;
        }

        // Waits until the copy callback reports success or failure. On the no-update path the
        // finished flag is already set, so this loop exits at once.
        while (!isStageImagesCopyfinished && !isFailedAndBreak) {
            yield return null;
        }

        if (isFailedAndBreak) {
            IsHandleStreamingAssetsSuccess = false;
            UnityEngine.MonoBehaviour.print("Failed to initialize StageImages");
            yield break;
        }

        // Other game modes skip level data entirely and finish after the stage images.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
            bool isNeedToCopyStreamingAssets = LCLevelManager.CheckIsNeedToCopyStreamingAssets();
            if (isNeedToCopyStreamingAssets) { // if need to copy streaming assets LevelDetails, LevelDetailsChecksums, QuestionsByStage, QuestionsByStageChecksums. 
                System.Action<bool> onLevelDetailsCopyFinished = delegate (bool isSuccess) {
                    if (isSuccess) {
                        isLevelDetailsCopyFinished = true;

                        UnityEngine.MonoBehaviour.print("LevelDetailsCopyFinished");
                    } else {
                        isFailedAndBreak = true;
                    }
                };

                LCLevelManager.CopyFilesFromStreamingAssets(onLevelDetailsCopyFinished);

                while (!isLevelDetailsCopyFinished && !isFailedAndBreak) {
                    yield return null;
                }

                if (isFailedAndBreak) {
                    IsHandleStreamingAssetsSuccess = false;
                    UnityEngine.MonoBehaviour.print("Failed to initialize LevelDetails");
                    yield break;
                }

                // Checksums are recorded only when files were just copied; otherwise the existing
                // records are left unchanged.
                yield return StartCoroutine(InsertInitialAssetsChecksum());
            } else {
                UnityEngine.MonoBehaviour.print("Level details JSONs already exist in persistent path");

                isLevelDetailsCopyFinished = true;
            }
        }


        UnityEngine.MonoBehaviour.print("Finished initialize default game content");

        /* handle project specific streaming assets end */
    }

    /// <summary>
    /// Records the bundled level-details and questions-by-stage checksum lists through
    /// APICallHandler, reading one file after the other.
    /// </summary>
    private IEnumerator InsertInitialAssetsChecksum() {
        UnityEngine.MonoBehaviour.print("Start InsertInitialAssetsChecksum");

        bool isLevelDetailsChecksumReadFinished = false;
        bool isQuestionsByStageChecksumReadFinished = false;

        // Each non-blank line is trimmed and split on "||", so a line "name||sum" stores key
        // "name" with checksum "sum". Lines without the separator are skipped, and any parts after
        // the second are ignored.
        System.Action<string[]> onReadLevelDetailsChecksumFileFinished = delegate (string[] textArray) {
            // The flag is set first so the wait loop ends even when the file is missing.
            isLevelDetailsChecksumReadFinished = true;

            if (textArray == null) {
                UnityEngine.Debug.LogError("Fail to insert LevelDetailsChecksum. checksum file does not exist : " + GameDataConstant.StreamingAssetsLevelDetailsChecksumFilePath);
                return;
            }

            foreach (string item in textArray) {
                if (item.Trim() != string.Empty) {
                    string[] splitTexts = item.Trim().Split(new string[] { "||" }, System.StringSplitOptions.None);
                    if (splitTexts.Length >= 2) {
                        APICallHandler.Instance.AddOrUpdateLevelDetailsChecksum(splitTexts[0], splitTexts[1]);
                    }
                }
            }
        };
        GameUtil.Instance.ReadStreamingAssetFile(GameDataConstant.StreamingAssetsLevelDetailsChecksumFilePath, true, onReadLevelDetailsChecksumFileFinished);

        while (!isLevelDetailsChecksumReadFinished) {
            yield return null;
        }
        
        // Same line format and handling as the level-details checksum file.
        System.Action<string[]> onReadQuestionsByStageChecksumFileFinished = delegate (string[] textArray) {
            isQuestionsByStageChecksumReadFinished = true;

            if (textArray == null) {
                UnityEngine.Debug.LogError("Fail to insert QuestionsByStageChecksum. checksum file does not exist : " + GameDataConstant.StreamingAssetsQuestionsByStageChecksumFilePath);
                return;
            }

            foreach (string item in textArray) {
                if (item.Trim() != string.Empty) {
                    string[] splitTexts = item.Trim().Split(new string[] { "||" }, System.StringSplitOptions.None);
                    if (splitTexts.Length >= 2) {
                        APICallHandler.Instance.AddOrUpdateQuestionsByStageChecksum(splitTexts[0], splitTexts[1]);
                    }
                }
            }
        };

        GameUtil.Instance.ReadStreamingAssetFile(GameDataConstant.StreamingAssetsQuestionsByStageChecksumFilePath, true, onReadQuestionsByStageChecksumFileFinished);

        while (!isQuestionsByStageChecksumReadFinished) {
            yield return null;
        }

        UnityEngine.MonoBehaviour.print("Finished InsertInitialAssetsChecksum");
    }
}
