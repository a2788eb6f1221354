/*
 * Holds one player-created puzzle as a serializable record: the creator's user id, the puzzle as a
 * JSON string, its creation time and 0/1 flags for sent and solved.
 */
using System;

[Serializable]
public class ThunderGoQuestion {
    public int id;

    public int user_id;
    public string question_Json;
    public long timestamp;
    public int is_sent_to_server;
    public int is_question_solved;

    public ThunderGoQuestion () { }

    /// <summary>
    /// Starts with id -1 and both flags at 0.
    /// </summary>
    public ThunderGoQuestion (int user_id, string questionJson, long createTimestamp) {
        this.id = -1;
        this.user_id = user_id;
        this.question_Json = questionJson;
        this.timestamp = createTimestamp;
        this.is_sent_to_server = 0;
        this.is_question_solved = 0;
    }

}
