// Stand-in for the host's sign-in service (NeocronSuite.Core.Services.Session): a plain sign-in
// that takes any user name and holds the token that the backend stand-in issues for it.
using System;
using NeocronSuite.Core.EventArgs;

namespace NeocronSuite.Core.Services
{
    public class Session
    {
        private static string _userName;

        private Session(string token)
        {
            Token = token;
        }

        /// <summary>
        /// Raised on each login and logout.
        /// </summary>
        public static event EventHandler<LoginHasChangedEventArgs> LoginChanged;

        public static Session CurrentSession { get; private set; } = new Session(string.Empty);

        public static bool IsLoggedIn => CurrentSession.Token.Length > 0;

        public string Token { get; }

        public static void Login(string userName)
        {
            _userName = userName;
            ChangeSession(NeocronBackend.Login(userName));
        }

        public static void Logout()
        {
            NeocronBackend.Logout();
            ChangeSession(string.Empty);
        }

        /// <summary>
        /// True while the backend accepts this session's token.
        /// </summary>
        public static bool IsSessionValid()
        {
            return IsLoggedIn && NeocronBackend.IsValidToken(CurrentSession.Token);
        }

        /// <summary>
        /// Logs the same user in again, for a new token; nothing happens while logged out.
        /// </summary>
        public static void Relog()
        {
            if (IsLoggedIn)
                Login(_userName);
        }

        private static void ChangeSession(string token)
        {
            CurrentSession = new Session(token);
            LoginChanged?.Invoke(null, new LoginHasChangedEventArgs());
        }
    }
}
