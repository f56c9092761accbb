/*
 * Declares what every repository client offers: macro revisions, downloads and file loading, with
 * failures reported through LastError and ErrorOccurred and cleared by ResetLastError.
 */
using System;
using System.Collections.Generic;

namespace BridaDor.Clients
{
    /// <summary>
    /// Stored as an integer in settings and cast back by RepositoryClient.
    /// </summary>
    public enum ClientType
    {
        Internet = 1,
        Filesystem = 3,
        GitHub = 4,
    }

    public interface IRepositoryClient : IDisposable
    {
        Exception LastError { get; }
        bool ErrorOccurred { get; }

        event EventHandler<ClientNotifyEventArgs> Notify;

        void ResetLastError();

        List<MacroInfo> GetRevisions(string sub);
        void DownloadMacro(string sub, string localPath, long revision = Int64.MaxValue);
        void DownloadFile(string subFile, string localPath, long revision = Int64.MaxValue);
        string LoadFile(string subFile, long revision = Int64.MaxValue);

        bool TestConnection();
    }
}
