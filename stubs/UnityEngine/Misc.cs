// Stand-in for Unity's UnityEngine.Video and UnityEngine.Assertions: the video player is a plain
// holder; Assert logs a failed assertion as Unity does in a player build.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        bool playing;
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoSource source { get; set; }
        public bool isPlaying => playing;
        public bool isPrepared { get; private set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; }
        public double time { get; set; }
        public ulong frameCount => 0;
        public Texture texture => null;
        public RenderTexture targetTexture { get; set; }
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        /// <summary>
        /// Marks the player prepared and raises prepareCompleted at once, inside the call, where
        /// Unity prepares in the background.
        /// </summary>
        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play() => playing = true;
        public void Pause() => playing = false;
        /// <summary>
        /// Raises loopPointReached on Stop, which Unity raises only when playback reaches the end.
        /// </summary>
        public void Stop() { playing = false; loopPointReached?.Invoke(this); }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition) { if (!condition) Debug.LogAssertion("Assertion failed"); }
        public static void IsTrue(bool condition, string message) { if (!condition) Debug.LogAssertion(message); }
        public static void IsFalse(bool condition) => IsTrue(!condition);
        public static void IsFalse(bool condition, string message) => IsTrue(!condition, message);
        public static void IsNotNull(object value) => IsTrue(value != null);
        public static void IsNotNull(object value, string message) => IsTrue(value != null, message);
        public static void IsNull(object value) => IsTrue(value == null);
        public static void AreEqual<T>(T expected, T actual) => IsTrue(Equals(expected, actual));
        public static void AreEqual<T>(T expected, T actual, string message) => IsTrue(Equals(expected, actual), message);
        public static void AreNotEqual<T>(T expected, T actual) => IsTrue(!Equals(expected, actual));
    }
}
