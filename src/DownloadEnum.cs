/// <summary>
/// Enums for the kinds of downloadable asset and the result of a download request.
/// </summary>
public class DownloadEnum
{
    public enum DownloadAssetType
    {
        LevelDetails,
        QuestionsByStage
    }

    public enum DownloadResultType
    {
        Success,
        Failure,
        DuplicateRequestId,
        ForceStopped
    }
}
