/*
 * Grants the Everyone group full control of one file by adding an allow rule to the file's
 * existing access list and writing the whole list back.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Helper
{
    public class GiveAccess
    {
        // Everyone gets FullControl on the file; failures throw to the caller
        public static void SetFullAccessPermissionsForEveryone(string path)
        {
            FileSecurity fileSecurity = File.GetAccessControl(path);
            fileSecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));
            File.SetAccessControl(path, fileSecurity);
        }
    }
}
