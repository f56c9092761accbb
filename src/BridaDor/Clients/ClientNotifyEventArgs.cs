/*
 * Carries one notification about a repository item: a full path, an action string and a progress
 * value, plus a cancel flag that starts false and that a handler can set by calling Cancel.
 */
using System;

namespace BridaDor.Clients
{
    public class ClientNotifyEventArgs : EventArgs
    {
        #region public members

        public string FullPath
        {
            get { return _fullPath; }
        }

        public string Action
        {
            get { return _action; }
        }

        public bool Canceled
        {
            get { return _cancel; }
        }

        public float Progress
        {
            get { return _progress; }
        }

        #endregion

        #region construction / destruction

        /// <summary>
        /// Progress is -1 when the caller passes no value.
        /// </summary>
        public ClientNotifyEventArgs(string fullPath, string action, float progress = -1)
        {
            _fullPath = fullPath;
            _action = action;
            _cancel = false;
            _progress = progress;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Only this sets the flag, and nothing in the class clears it again.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        #endregion

        #region private members

        private string _fullPath;
        private string _action;
        private bool _cancel;
        private float _progress;

        #endregion
    }
}
