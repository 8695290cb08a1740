using System;
using System.Windows;
using System.Runtime.InteropServices;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Control for a destination in the export list (one of our cloud offerings, not including 'My Computer')
    ///   Published Video Templates will override this to provide its own control.
    /// </summary>
    public class DestinationControlVm : ViewModelBase {
        public const string DestinationShowUriComponent = "/Destinations/Show";
        public const string DestinationListUriComponent = "Destinations/List";

        public DestinationControlVm() {
        }

        /// <summary>
        /// The parameterless form leaves ApiBaseUrl and SignInToken null.
        /// </summary>
        public DestinationControlVm(string apiBaseUrl, string signInToken) {
            this.ApiBaseUrl = apiBaseUrl;
            this.SignInToken = signInToken;
        }

        public string ApiBaseUrl { get; private set; }

        public string SignInToken { get; private set; }

        /// <summary>
        /// SetLastError lets a failure code be read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        public static void SuppressCookiePersistence() {
            // To support registering multiple users concurrently (like we do in testing),
            // we need to prevent cookie persistence. This method isn't really MVVM, but other
            // possible strategies would have been way to heavyweight:
            //  - Another intermediate layer for IWebBrowserStrategy, ValidationControlStrategy, etc
            //  - Moving ValidationControl into SharedLibrary and then setting a flag ValidationControl's IWebBrowser
            // We'll have to make this method MVVM ocmpliant if we make this a general util.
            const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
            const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;
            // The option value is passed by pointer, so the int goes into unmanaged memory, which
            // is freed in finally even if the call throws.
            IntPtr buffer = Marshal.AllocHGlobal(sizeof(int));
            try {
                Marshal.WriteInt32(buffer, INTERNET_SUPPRESS_COOKIE_PERSIST);
                // A zero handle applies the option to the whole process rather than one session.
                InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SUPPRESS_BEHAVIOR, buffer, sizeof(int));
            } finally {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
