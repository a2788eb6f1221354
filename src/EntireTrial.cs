/// <summary>
/// Holds one record of a play attempt, with the attempts themselves stored as JSON text in
/// trials_json and is_sent_to_server kept as an int flag. The parameterless constructor leaves
/// every field at its default, and the two others build a new record.
/// </summary>
public class EntireTrial {
    /// <summary>
    /// Auto generated
    /// </summary>
    public int id;

    /// <summary>
    /// For Question game mode only.
    /// </summary>
    public int user_id;

    /// <summary>
    /// For Question game mode only.
    /// </summary>
    public string question_id;

    public string status;

    public string trials_json;

    public string difficulty;

    public long timestamp;

    public int is_sent_to_server;

    public EntireTrial() { }

    public EntireTrial(
        int userId, string questionId,
        string status, string trialsJSON, string difficulty, long timestamp
    ) {
        this.id = -1;
        this.user_id = userId;
        this.question_id = questionId;
        this.status = status;
        this.trials_json = trialsJSON;
        this.difficulty = difficulty;
        this.timestamp = timestamp;
        this.is_sent_to_server = 0;
    }

    /// <summary>
    /// For Experience Center only
    /// </summary>
    /// <param name="questionId"></param>
    /// <param name="status"></param>
    /// <param name="trialsJSON"></param>
    /// <param name="timestamp"></param>
    public EntireTrial(
        string questionId,
        string status, string trialsJSON, long timestamp
    ) {
        // The Experience Center form has no user or difficulty, so user_id is -1 and difficulty is
        // empty; both forms start with id -1 and is_sent_to_server 0.
        this.id = -1;
        this.user_id = -1;
        this.question_id = questionId;
        this.status = status;
        this.trials_json = trialsJSON;
        this.difficulty = string.Empty;
        this.timestamp = timestamp;
        this.is_sent_to_server = 0;
    }
}
