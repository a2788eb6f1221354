/*
 * Enums shared by the database code: readiness states, the two database kinds, and log upload
 * progress states.
 */
namespace Dallatix.Database {
    public class DBEnum {

        public enum DBStatus {
            NotReady,
            Ready,
            Failed,
        }

        public enum DBType {
            PLLog,
            GameDB,
        }

        public enum LogUploadStatus {
            NotYetUploaded,
            Uploaded,
            InProgress,
        }

    }

}
