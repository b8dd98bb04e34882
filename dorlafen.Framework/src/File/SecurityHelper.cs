using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace dorlafen.Framework.File
{
	public class SecurityHelper
	{
		/// <summary>
		/// Denials for the Administrators group, the current user or a group of the user override
		/// everything; at least one allow rule for the user or a group of the user must include a
		/// requested right.
		/// </summary>
		public static bool CheckDirectoryRights(FileSystemRights rights, string folderPath)
		{
			if(!(Directory.Exists(folderPath)))
			{
				// A missing folder throws instead of returning false.
				throw new DirectoryNotFoundException();
			}

			WindowsIdentity wi = WindowsIdentity.GetCurrent();
			// Names are compared in lower case because account names are case-insensitive.
			string strUserName = wi.Name.ToLower();
			string strAdmGroup = "builtin\\administrators";
			WindowsPrincipal principal = new WindowsPrincipal(wi);
			bool userGranted = false;

			DirectorySecurity sec = Directory.GetAccessControl(folderPath, AccessControlSections.Access);
			foreach(FileSystemAccessRule rule in sec.GetAccessRules(true, true, typeof(NTAccount)))
			{
				string strRuleName = rule.IdentityReference.Value.ToLower();
				if (strRuleName == strAdmGroup)
				{
					if(rule.AccessControlType == AccessControlType.Deny)
						if((rule.FileSystemRights & rights) != 0)
							return false;
					continue;
				}
				else if (strRuleName == strUserName || principal.IsInRole(rule.IdentityReference.Value))
				{
					if (rule.AccessControlType == AccessControlType.Deny)
					{
						if ((rule.FileSystemRights & rights) != 0)
						{
							return false;
						}
					}
					else
					{
						if((rule.FileSystemRights & rights) != 0)
							userGranted = true;
					}
				}
			}
			// No allow rule for the user or a group of the user refuses access.
			return userGranted;
		}
	}
}
