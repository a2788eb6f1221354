// Stand-in for the Google Sign-In plug-in: a sign-in service is not rebuilt. The signed-in account
// is the one the setting GAME_GOOGLE_AUTH_CODE names (its server auth code); with none set, every
// sign-in answers as cancelled.
using System;
using System.Threading.Tasks;

namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId { get; set; }
        public bool RequestAuthCode { get; set; }
        public bool RequestIdToken { get; set; }
        public bool RequestEmail { get; set; }
        public bool ForceTokenRefresh { get; set; }
        public bool UseGameSignIn { get; set; }
        public bool RequestProfile { get; set; }
        public string[] AdditionalScopes { get; set; }
    }

    public class GoogleSignInUser
    {
        public string AuthCode { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
        public string IdToken { get; internal set; }
        public string UserId { get; internal set; }
        public Uri ImageUrl { get; internal set; }
    }

    public class GoogleSignIn
    {
        public enum SignInStatus { Success = 0, Canceled = 16, Error = 13, NetworkError = 7 }

        public class SignInException : Exception
        {
            public SignInException(SignInStatus status, string message) : base(message) { Status = status; }
            public SignInStatus Status { get; }
        }

        static GoogleSignIn instance;

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance => instance ??= new GoogleSignIn();

        public Task<GoogleSignInUser> SignIn() => Answer();

        public Task<GoogleSignInUser> SignInSilently() => Answer();

        /// <summary>
        /// Does nothing in this stub, unlike the plug-in, which signs the current user out.
        /// </summary>
        public void SignOut() { }

        public void Disconnect() { }

        static Task<GoogleSignInUser> Answer()
        {
            string code = Environment.GetEnvironmentVariable("GAME_GOOGLE_AUTH_CODE");
            // With no code set, the task ends cancelled here, while the plug-in faults a failed
            // sign-in with a SignInException carrying its status.
            if (string.IsNullOrEmpty(code)) return Task.FromCanceled<GoogleSignInUser>(new System.Threading.CancellationToken(true));
            return Task.FromResult(new GoogleSignInUser { AuthCode = code, UserId = code });
        }
    }
}
