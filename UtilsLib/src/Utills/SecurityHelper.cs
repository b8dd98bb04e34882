using System;
using System.Security.Principal;
using System.IO;
using System.Security.AccessControl;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Functions to test service's rights
    /// </summary>
    public class SecurityHelper
    {
        /// <summary>
        /// Return true if the current user can access folder path
        /// Access is refused if builtin administrators group is denied the rights or the current user or a group of the user is denied or not granted them
        /// </summary>
        /// <param name="rights">Access rights</param>
        /// <param name="folderPath">Folder path to check</param>
        /// <returns>True if can access, false otherwise</returns>
        public static bool CheckDirectoryRights(FileSystemRights rights, string folderPath)
        {
            // A missing folder throws instead of returning false.
            if (!Directory.Exists(folderPath))
                throw new DirectoryNotFoundException();

            // Get current identity
            WindowsIdentity wndIdentity = WindowsIdentity.GetCurrent();
            string identityName = wndIdentity.Name.ToLower();
            string adminName = "builtin\\administrators";
            WindowsPrincipal principal = new WindowsPrincipal(wndIdentity);
            bool userGranted = false;

            // Get directory security acl
            DirectorySecurity security = Directory.GetAccessControl(folderPath, AccessControlSections.Access);

            // Get authorization rules from directory security
            foreach (FileSystemAccessRule facl in security.GetAccessRules(true, true, typeof(NTAccount)))
            {
                // Examine relevent identities
                string identity = facl.IdentityReference.Value.ToLower();

                // If denied from identity access is forbiden 
                if (identity == adminName)
                {
                    // An administrators deny rule refuses access when it overlaps the requested
                    // rights in any bit.
                    if ((facl.AccessControlType == AccessControlType.Deny) && ((facl.FileSystemRights & rights) != 0))
                        return false;
                }
                // If identity current or a group of it then check rights
                else if (identityName == identity || principal.IsInRole(facl.IdentityReference.Value))
                {
                    if (facl.AccessControlType == AccessControlType.Deny)
                    {

                        if ((facl.FileSystemRights & rights) != 0)
                            return false;
                    }
                    else
                    {
                        // Allow rules for the user refuse access when none of them shares a bit
                        // with the requested rights.
                        if ((facl.FileSystemRights & rights) != 0)
                            userGranted = true;
                    }
                }
            }

            // If no allow rule names the user or a group of the user, access is refused.
            return userGranted;

        }
    }
}
