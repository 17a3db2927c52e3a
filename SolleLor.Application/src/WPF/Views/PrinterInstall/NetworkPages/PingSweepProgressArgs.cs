/*
 * Read-only result of one sweep step: the address that was checked and whether it answered.
 */
using System.Net;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    internal class PingSweepProgressArgs
    {
        public PingSweepProgressArgs(IPAddress ipChecked, bool isOnline)
        {
            IpChecked = ipChecked;
            IsOnline = isOnline;
        }

        public IPAddress IpChecked { get; }
        public bool IsOnline { get; }
    }
}
