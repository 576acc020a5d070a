using System;
using System.Collections;
using System.DirectoryServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.Win32;

using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using Microsoft.Web.Administration;
using System.Security.Principal;

namespace RENRILIO
{
	/// <summary>
	/// A class which implements various exchange support functions
	/// </summary>
	public class ExchangeSupport
	{
		#region Private variables

		// assign static values to directory property names
		static string cn = "CN";
		static string msExchRestore = "msExchRestore";
		static string objectGUID = "objectGUID";
		static string msExchESEParamSystemPath = "msExchESEParamSystemPath";
		static string msExchESEParamLogFilePath = "msExchESEParamLogFilePath";
		static string msExchEDBFile = "msExchEDBFile";
		static int SUCCESS = 0;
		static int ERROR = 1;
		#endregion

		// This method creates a searcher on the configuration naming context read from the RootDSE
		public static DirectorySearcher GetConfigurationSearcher()
		{
			DirectorySearcher configSearcher = null;
			try
			{
				using (DirectoryEntry rootDSE = new DirectoryEntry("LDAP://RootDSE"))
				{
					if (rootDSE != null)
					{
						// The configuration naming context is read from RootDSE so that the search
						// starts at the forest's configuration partition.
						DirectoryEntry confEntry = new DirectoryEntry("LDAP://" + rootDSE.Properties["configurationNamingContext"].Value);
						if (confEntry != null)
						{
							configSearcher = new DirectorySearcher(confEntry);
						}
					}
				}
			}
			catch (Exception)
			{
				// Any directory error is reported as null, and callers treat null as a failure.
				return null;
			}
			return configSearcher;
		}

		// This method check Windows authentication for default Powershell virtual directory on IIS
		public static bool WindowsAuthEnabledOrNot(bool isWindowsAuth)
		{
			using (ServerManager serverMgr = new ServerManager())
			{
				bool status = false;
				try
				{
					Configuration config = serverMgr.GetWebConfiguration("Default Web Site/PowerShell");
					ConfigurationSection authSection = config.GetSection("system.webServer/security/authentication/windowsAuthentication");

					// The flag chooses which setting is read: true returns "enabled", and false
					// returns "useKernelMode". Any failure, such as the site or section being
					// missing, reports false.
					if (isWindowsAuth)
					{
						status = (bool)(authSection["enabled"]);
					}
					else if (!isWindowsAuth)
					{ // otherwise report whether kernel-mode authentication is used
						status = (bool)(authSection["useKernelMode"]);
					}
					return status;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Fills the four caller-supplied lists with storage group and database names and returns
		/// SUCCESS only if every group and every database passes. The lists are only appended to,
		/// never cleared.
		/// </summary>
		public static int GetSG_DBConfiguration(ArrayList passGrp, ArrayList failGrp, ArrayList passDB, ArrayList failDB)
		{
			int retStatus = SUCCESS;
			// Get the Netbios name of Exchange server
			string exchServer = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Exchange\\Cluster", "ServerName_MSExchangeSA1", null);
			// When the cluster registry value is absent, the local machine name is looked up
			// instead.
			if (exchServer == null) exchServer = Environment.MachineName;

			DirectorySearcher exchSearch = ExchangeSupport.GetExchangeSearcher(exchServer);
			if (exchSearch == null)
			{
				retStatus = ERROR;
				return retStatus;
			}

			exchSearch.Asynchronous = false;
			exchSearch.ClientTimeout = new TimeSpan(0, 0, 30);
			exchSearch.PageSize = 100;

			// Set the search option to retrieve Storage Groups
			exchSearch.Filter = "((objectClass=msExchStorageGroup))";
			exchSearch.PropertiesToLoad.Add(cn);
			exchSearch.PropertiesToLoad.Add(msExchRestore);
			exchSearch.PropertiesToLoad.Add(objectGUID);
			exchSearch.PropertiesToLoad.Add(msExchESEParamSystemPath);
			exchSearch.PropertiesToLoad.Add(msExchESEParamLogFilePath);
			exchSearch.SearchScope = SearchScope.Subtree;
			SearchResultCollection returnSet = exchSearch.FindAll();
			// With no storage groups found, nothing is added to any list and SUCCESS is returned.
			if (returnSet != null && returnSet.Count > 0) // If any storage group exist
			{
				foreach (SearchResult sResult in returnSet)
				{
					DirectoryEntry sRes_Entry = sResult.GetDirectoryEntry();
					DirectoryEntries childEntries = sRes_Entry.Children;
					string str_grp_logfilepath = Convert.ToString(sRes_Entry.Properties[msExchESEParamLogFilePath].Value);
					// Get the list of database's under storage group
					if (childEntries != null) // database's exist
					{
						foreach (DirectoryEntry ch_Entry in childEntries)
						{
							if (ch_Entry != null) // atleast one database exist
							{
								string db_name = ch_Entry.Properties[cn].Value.ToString();
								string db_edb_file = Convert.ToString(ch_Entry.Properties[msExchEDBFile].Value);
								// A true result means the database file shares the log volume, so
								// the database goes to failDB and the overall status becomes
								// ERROR, as it does when either path is missing.
								if (db_edb_file.Length == 0 || str_grp_logfilepath.Length == 0 || Check_Same_Volumes(str_grp_logfilepath.ToCharArray(), db_edb_file.ToCharArray()))
								{
									failDB.Add(db_name);
									retStatus = ERROR;
								}
								else
								{
									passDB.Add(db_name);
								}
								ch_Entry.Dispose();
							}
						}
					}
					// A storage group passes only when it has a log path and its system path is
					// exactly equal to it as a string, so any difference in case or a trailing
					// separator puts it in the fail list.
					if (str_grp_logfilepath.Length == 0 || str_grp_logfilepath != Convert.ToString(sRes_Entry.Properties[msExchESEParamSystemPath].Value))
					{
						failGrp.Add(sRes_Entry.Name);
						retStatus = ERROR;
					}
					else
					{
						passGrp.Add(sRes_Entry.Name);
					}
					sRes_Entry.Dispose();
				}
			}
			returnSet.Dispose();
			exchSearch.SearchRoot.Dispose();
			exchSearch.Dispose();
			return retStatus;
		}

		public static bool Check_Same_Volumes(char[] str_grp, char[] db_edb_file)
		{
			// The volume of a path is what comes before its first separator, or the \\server\share
			// of a network path, compared without regard to case: "D:\Logs" and "d:\Data\db.edb"
			// are on the same volume, "\\srv1\share\Logs" and "\\srv2\share\Data" are not.
			Regex volume = new Regex(@"^(\\\\[^\\]*\\[^\\]*|[^\\]*)");
			if (String.Equals(volume.Match(new string(str_grp)).Value, volume.Match(new string(db_edb_file)).Value, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		// This method retrieves the Exchange Server object and creates a Searcher which is pointing to this server object.
		public static DirectorySearcher GetExchangeSearcher(string exch_server)
		{
			string netbiosName = GetNETBIOSName(exch_server);
			DirectorySearcher exchSearcher = null;
			// GetNETBIOSName returns an empty string when the DNS lookup fails, and in that case
			// no search is done and null is returned.
			if (netbiosName != string.Empty)
			{
				StringBuilder sb = new StringBuilder();
				DirectorySearcher configSearcher = GetConfigurationSearcher();
				if (configSearcher == null)
				{
					return null;
				}
				configSearcher.Asynchronous = false;
				configSearcher.ClientTimeout = new TimeSpan(0, 0, 30);
				configSearcher.PageSize = 10;
				configSearcher.PropertiesToLoad.Add(cn);
				configSearcher.SearchScope = SearchScope.Subtree;

				// Escape LDAP filter special characters in the server name
				string escapedName = netbiosName.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");

				// Set the LDAP filter
				sb.AppendFormat("(&(objectCategory=msExchExchangeServer)(CN={0}))", escapedName);

				// Assign the sb to the searcher object
				configSearcher.Filter = sb.ToString();
				SearchResult sResult = configSearcher.FindOne();
				if (sResult != null)
				{
					DirectoryEntry confEntry = sResult.GetDirectoryEntry();
					exchSearcher = new DirectorySearcher(confEntry);
				}
				configSearcher.SearchRoot.Dispose();
				configSearcher.Dispose();
			}
			return exchSearcher;
		}

		/// <summary>
		/// This method Gets the Netbios name of the Exchange Server
		/// </summary>
		/// <param name="server_name">server name</param>
		/// <returns>Netbios name</returns>
		public static string GetNETBIOSName(string server_name)
		{
			string netbiosName = string.Empty;
			try
			{
				IPHostEntry hEntry = Dns.GetHostEntry(server_name);
				if (hEntry != null)
				{
					// Parse the first DNS label to retrive the NON FQDN
					// Everything before the first dot of the resolved host name is kept, so
					// "mail01.corp.example" gives "mail01", which the caller upper-cases to
					// "MAIL01".
					int dotIndex = hEntry.HostName.IndexOf('.');
					if (dotIndex < 0)
					{
						netbiosName = hEntry.HostName;
					}
					else
					{
						netbiosName = hEntry.HostName.Substring(0, dotIndex);
					}
				}
			}
			catch (Exception)
			{
				netbiosName = string.Empty;
			}
			// The name is upper-cased even when the lookup failed, so an empty result stays empty.
			return (netbiosName.ToUpper());
		}

		// to get the version string from a given file
		public static string GetVersionNumber(string strPath)
		{
			try
			{
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(strPath);
				return versionInfo.FileVersion;
			}
			catch (Exception)
			{
				// The literal text "Exception" is returned in place of a version when reading the
				// file fails, so callers cannot tell it apart from a real version string without
				// comparing against it.
				return "Exception";
			}
		}
	}
}
