using System;
using System.Threading;

namespace WebUtil
{
    // The managed sign-in the native AuthorizationImpl owns; only what the module calls.
    internal class Authorization : IDisposable
    {
        /// <summary>
        /// Created together with the object, so CancelSignIn never meets a null source.
        /// </summary>
        private CancellationTokenSource _signIn = new CancellationTokenSource();

        internal void CancelSignIn()
        {
            this._signIn.Cancel();
        }

        public void Dispose()
        {
            // Cancel runs first so pending waits end before the source goes. A later CancelSignIn
            // throws ObjectDisposedException.
            this._signIn.Cancel();
            this._signIn.Dispose();
        }
    }
}
