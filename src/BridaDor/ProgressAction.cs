using System;
using System.Windows.Forms;
using BridaDor.Clients;

namespace BridaDor
{
    /// <summary>
    /// Inside the BridaDor namespace this name hides System.Action.
    /// </summary>
    public delegate void Action();

    internal enum ProgressAction
    {
        ContinueNormal,
        NewRepository,
        UninstallAll,
    }
}
