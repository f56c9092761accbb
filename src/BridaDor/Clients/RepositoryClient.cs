/*
 * Builds a repository client of the chosen kind, either from the saved settings or from an
 * explicit type and path.
 */
using System;
using System.Windows.Forms;

namespace BridaDor.Clients
{
    internal static class RepositoryClient
    {
        /// <summary>
        /// A setting may hold several paths separated by ';', and only the first is used. For
        /// example, D:\A;D:\B gives D:\A, and text without ';' is returned whole.
        /// </summary>
        static private string GetFirstRemotePath(string remotePath)
        {
            int i = remotePath.IndexOf(';');
            return (i != -1) ? remotePath.Substring(0, i) : remotePath;
        }

        static public IRepositoryClient CreateDefault(Form parentWindow)
        {
            // The integer setting is cast to ClientType, and a value with no case, such as 2,
            // throws InvalidOperationException.
            switch ((ClientType) Properties.Settings.Default.ClientType)
            {
                case ClientType.Filesystem:
                    return new FilesystemClient(parentWindow,
                        GetFirstRemotePath(Properties.Settings.Default.RemotePathFilesystem));
                case ClientType.Internet:
                    return new InternetClient(parentWindow,
                        GetFirstRemotePath(Properties.Settings.Default.RemotePathInternet));
                case ClientType.GitHub:
                    return new GitHubClient(parentWindow,
                        GetFirstRemotePath(Properties.Settings.Default.RemotePathGitHub));
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Uses remotePath as given, without splitting on ';', and throws a plain Exception for an
        /// unknown type.
        /// </summary>
        static public IRepositoryClient Create(Form parentWindow, ClientType type, string remotePath)
        {
            switch (type)
            {
                case ClientType.Filesystem:
                    return new FilesystemClient(parentWindow, remotePath);
                case ClientType.Internet:
                    return new InternetClient(parentWindow, remotePath);
                case ClientType.GitHub:
                    return new GitHubClient(parentWindow, remotePath);
                default:
                    throw new Exception();
            }
        }
    }
}
