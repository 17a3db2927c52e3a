// Stand-in for the maker's common library (Torlafen.Common): gives every user full rights on a folder.
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Torlafen.Common.Logging;

namespace Torlafen.Common
{
    public static class UtilityFunctions
    {
        public static void GrantEveryoneRights(string path, ITrace trace)
        {
            try
            {
                var info = new DirectoryInfo(path);
                var security = info.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
                info.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                trace.Warning(ExceptionMessage.Handled(ex, $"Could not grant rights on {path}."));
            }
        }
    }
}
