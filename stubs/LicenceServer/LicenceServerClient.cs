// STAND-IN: this file replaces the client of the vendor's licence server, which cannot be had.
// It reaches no server and refuses every request (activate, confirm, release) with a reason that
// the program shows, so every run of this build stays in demo mode.

namespace Zenvatix.LicenceServer
{
    /// <summary>
    /// Stand-in for the licence server: every request is refused.
    /// </summary>
    public static class LicenceServerClient
    {
        /// <summary>
        /// The reason given for every refusal.
        /// </summary>
        private const string RefusedReason = "The licence server cannot be reached: this build carries a stand-in for it that refuses every request.";

        /// <summary>
        /// Asks the server to activate a key for a machine. On success it names the holder of the key.
        /// </summary>
        public static bool Activate(string key, string machine, out string individual, out string company, out string reason)
        {
            individual = null;
            company = null;
            reason = RefusedReason;
            return false;
        }

        /// <summary>
        /// Asks the server whether a key is activated for a machine.
        /// </summary>
        public static bool Confirm(string key, string machine, out string reason)
        {
            reason = RefusedReason;
            return false;
        }

        /// <summary>
        /// Asks the server to release a key from a machine.
        /// </summary>
        public static bool Release(string key, string machine, out string reason)
        {
            reason = RefusedReason;
            return false;
        }
    }
}
