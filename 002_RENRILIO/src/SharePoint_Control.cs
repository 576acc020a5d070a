//===================================================================================
// SharePoint_Control.cs
// 
// This code file is a part of cfgchk_sharepoint, and is called from the cfgchk_Sharepoint.C file
// This file provide an interface for the outside binary to connect to the .Net framework
// wraper for SharePoint API's.
//===================================================================================

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
// OS version compat
using Microsoft.Win32;
// RENRILIO EventLog compat
using System.Diagnostics;
// C++ integration
// PowerShell compat
using System.Management.Automation;
using System.Management.Automation.Runspaces;
// SP2010 Admin Serv addons
using Microsoft.Office.Server.Search.Administration;
// SharePoint Search 2012 Admin
using Microsoft.SharePoint.Search.Administration;

namespace RENRILIO
{
    public class SharePoint_Control
    {
        //===================================================================================
        // Global Virables - Made it static as there are not gets a needed for
        // these globals but are set as a resutls of calls to the SharePoint API's
        //===================================================================================
        static string strSpVersion;
        static string[] strArrSPAdminUsers;
        static string[] strSACrawlStatus;
        static string[] strSAQueryStatus;
        static System.Collections.Hashtable _products;
        //===================================================================================
        // Functions follow
        //===================================================================================
        
        static int iIsFarm = 0;
        static string strVersionSharePoint2010SP1 = "14.0.6029.1000";
        static string strVersionSharePoint2013RTM = "15.0.4420.1017";
        static string strVersionSharePoint2016RTM = "16.0.4351.1000";
        static string strVersionSharePoint2019RTM = "16.0.10337.12109";

        //===================================================================================
        // Function: initializeSPData
        //
        // Initializes global variables so that individual functions can query when needed
        //
        // INPUT:  void
        // RETURN: int - 1, success
        // OUTPUT: none
        //===================================================================================
        static private int initializeSPData(string pwzArgument)
        {
           string strSPAdmins = null;
           // Founding issue 29476717 where we were only getting the SACrawlStatus for the 
           // first Search Application, which for systems constained with the same search
           // service as the portal would always show it as crawling.
           string strSACrawlStatusAll = null;
 
          //Arg. cfgchk cannot communicate to this dynamic library using stdin, therefore I am adding this to the initializeSPData function
            using (StreamWriter file = new StreamWriter(@"SPData.txt"))
            {
 
                string sVersion = System.Environment.Version.ToString();
                Console.WriteLine("CLR Version: {0}", sVersion);

                // Every later step depends on this value: the farm check prints it, and
                // isSharePointFoundationOnly and the search gate compare against it, so it must be
                // read first. An empty string means the farm could not be reached.
                strSpVersion = getFarmVersionInternal();
                Console.WriteLine("strSpVersion: {0}", strSpVersion);
                file.WriteLine("SPVersion:" + strSpVersion);

                iIsFarm = isFarmInternal();
                // isFarmInternal returns 0 when more than one server is in the farm, so 0 is written
                // as Distributed and 1 (single server, no farm or error) as Standalone.
                if (iIsFarm == 0)    {
                    Console.WriteLine("iIsFarm: {0}", iIsFarm);
                    file.WriteLine("IsFarm:Distributed");
                }
                else {
                    Console.WriteLine("iIsFarm: {0}", iIsFarm);
                    file.WriteLine("IsFarm:Standalone");
                }

                strArrSPAdminUsers = GetSPAdminUserInternal();
                if (strArrSPAdminUsers != null)
                {
                    for(int i=0; i<strArrSPAdminUsers.Length; i++)
                    {
                        // Each name is followed by a comma, so the line ends with a trailing comma,
                        // e.g. two admins give "A,B,". With no admins or a failed lookup the field is
                        // written empty.
                        strSPAdmins = strSPAdmins + strArrSPAdminUsers[i] + ",";
                        Console.WriteLine("strArrSPAdminUsers: {0}", strArrSPAdminUsers[i]);
                    }
                }
                Console.WriteLine("strTempSPAdmins: {0}", strSPAdmins);
                file.WriteLine("SPAdministrators:" + strSPAdmins);
                //2010 SP1+ or 2013
                if (isSharePointFoundationOnly() == 0 && String.Compare(strSpVersion, strVersionSharePoint2010SP1) >= 0)
                {
                    // Returns one entry per search service application, so every application is listed
                    // and not only the first.
                    strSACrawlStatus = GetSACrawlStatusInternal();
                    if (strSACrawlStatus != null)
                    {
                        for(int i=0; i<strSACrawlStatus.Length; i++)
                        {
                            // Founding issue 29476717 where we were only getting the SACrawlStatus for the 
                            // first Search Application, which for systems constained with the same search
                            // service as the portal would always show it as crawling.
                            strSACrawlStatusAll = strSACrawlStatusAll + strSACrawlStatus[i] + ",";
                            Console.WriteLine("strSACrawlStatus: {0}", strSACrawlStatus[i]);
                        }
                        Console.WriteLine("strTempSACrawlStatus: {0}", strSACrawlStatusAll);
                        file.WriteLine("SACrawlStatus:" + strSACrawlStatusAll);
                    }
                    else
                    {
                        file.WriteLine("SACrawlStatus: No Search Sercive Application Found");
                    }

                    strSAQueryStatus = GetSAQueryStatusInternal();
                    if (strSAQueryStatus != null)
                    {
                        // Only the first status is written even if the cmdlet returns several
                        // services.
                        Console.WriteLine("SAQueryStatus: {0}", strSAQueryStatus[0]);
                        file.WriteLine("SAQueryStatus:" + strSAQueryStatus[0]);
                    }
                }
                else {
                    file.WriteLine("SACrawlStatus: The test is performed for SharePoint Server 2010 SP1 or later and SharePoint Server 2013");
                    file.WriteLine("SAQueryStatus: The test is performed for SharePoint Server 2010 SP1 or later and SharePoint Server 2013");
                }
                // Closing flushes the buffered writer; the using block also closes it when an
                // exception ends the method early.
                file.Close();
            }
            return 1;
        }


        //===================================================================================
        // Function: isFarm
        //
        // Tests to see if this instance of WSS is part of a farm or not
        //
        // INPUT:  void
        // RETURN: int - 1, this is not a farm install and is hence a foundation install
        //              0, this is a farm install.
        // OUTPUT: none
        //===================================================================================
        
        public static int isFarm()
        {
           string sVersion = System.Environment.Version.ToString();
           Console.WriteLine("CLR Version: {0}", sVersion);


            // Returns the cached value from initializeSPData. Before that call it is 0, which
            // reads as Distributed.
            Console.WriteLine("iIsFarm: {0}", iIsFarm);
           return iIsFarm;
        }

        /// <summary>
        /// Returns 0 only when the local farm lists more than one server. A single server, no farm
        /// object, or any exception all give 1.
        /// </summary>
        public static int isFarmInternal()
        {
            int iFarmSrvrCnt = 0;
            try
            {
                SPFarm oFarm = SPFarm.Local;
                if (oFarm != null)
                {
                    foreach (SPServer oSrvr in oFarm.Servers)
                    {
                        iFarmSrvrCnt++;
                    }
                    if (iFarmSrvrCnt > 1)
                    {
                        // Farm found & it has more than one server running SP, return 0
                        return 0;
                    }
                    else
                    {
                        // Farm found and it only has 1 server hence not a farm, return 1
                        return 1;
                    }
                }
                else
                {
                    // No farm object found, probably a foundation setup, return 1
                    return 1;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                // There was a problem getting the farm info returned 1
                return 1;
            }
        }

        public static void populateProductHashTable()
        {
            // Built once and then reused across calls. Lookups are by exact key text.
            if (_products == null)
            {
                _products = new System.Collections.Hashtable();
                _products.Add("BEED1F75-C398-4447-AEF1-E66E1F0DF91E", "SharePoint Foundation 2010");
                _products.Add("1328E89E-7EC8-4F7E-809E-7E945796E511", "Search Server Express 2010");
                _products.Add("B2C0B444-3914-4ACB-A0B8-7CF50A8F7AA0", "SharePoint Server 2010 Standard Trial");
                _products.Add("3FDFBCC8-B3E4-4482-91FA-122C6432805C", "SharePoint Server 2010 Standard");
                _products.Add("88BED06D-8C6B-4E62-AB01-546D6005FE97", "SharePoint Server 2010 Enterprise Trial");
                _products.Add("D5595F62-449B-4061-B0B2-0CBAD410BB51", "SharePoint Server 2010 Enterprise");
                _products.Add("BC4C1C97-9013-4033-A0DD-9DC9E6D6C887", "Search Server 2010 Trial");
                _products.Add("08460AA2-A176-442C-BDCA-26928704D80B", "Search Server 2010");
                _products.Add("84902853-59F6-4B20-BC7C-DE4F419FEFAD", "Project Server 2010 Trial");
                _products.Add("ED21638F-97FF-4A65-AD9B-6889B93065E2", "Project Server 2010");
                _products.Add("926E4E17-087B-47D1-8BD7-91A394BC6196", "Office Web Companions 2010");
                _products.Add("35466B1A-B17B-4DFB-A703-F74E2A1F5F5E", "Project Server 2013");
                _products.Add("BC7BAF08-4D97-462C-8411-341052402E71", " Project Server 2013 Preview");
                _products.Add("C5D855EE-F32B-4A1C-97A8-F0A28CE02F9C", "SharePoint Server 2013");
                _products.Add("CBF97833-C73A-4BAF-9ED3-D47B3CFF51BE", "SharePoint Server 2013 Preview");
                _products.Add("B7D84C2B-0754-49E4-B7BE-7EE321DCE0A9", "SharePoint Server 2013 Enterprise");
                _products.Add("298A586A-E3C1-42F0-AFE0-4BCFDC2E7CD0", "SharePoint Server 2013 Enterprise Preview");
                _products.Add("D6B57A0D-AE69-4A3E-B031-1F993EE52EDC", "Microsoft Office Web Apps Server 2013");
                _products.Add("9FF54EBC-8C12-47D7-854F-3865D4BE8118", "SharePoint Foundation 2013");
                _products.Add("435D4D60-F4CF-421D-ABC8-129E4B57F7A6", "SharePoint Foundation 2016");
                _products.Add("4F593424-7178-467A-B612-D02D85C56940", "SharePoint Server 2016");
                _products.Add("716578D2-2029-4FF2-8053-637391A7E683", "SharePoint Server 2016 Preview");
            }
        }

        public static int isSharePointFoundationOnly()
        {
            string regKey;

            // The 2019 build sorts above the 2016 build, so the first comparison already covers
            // both. Both use the 16.0 registry hive.
            if (String.Compare(strSpVersion, strVersionSharePoint2016RTM) >= 0 || String.Compare(strSpVersion, strVersionSharePoint2019RTM) >= 0)
            {
                regKey = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\16.0\WSS\InstalledProducts\";
            }
            else if (String.Compare(strSpVersion, strVersionSharePoint2013RTM) >= 0)
            {
                regKey = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\15.0\WSS\InstalledProducts\";
            }
            else if (String.Compare(strSpVersion, strVersionSharePoint2010SP1) >= 0)
            {
                regKey = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\14.0\WSS\InstalledProducts\";
            }
            else
            {
                // Builds older than 2010 SP1 are reported as not Foundation-only (0).
                return 0;
            }

            // The default is Foundation-only. Only a recognised non-Foundation product clears it,
            // so unknown products or an unreadable key leave the result at 1.
            int Foundation = 1;
            string pName;
            populateProductHashTable();
            try
            {
                // If the key is missing, OpenSubKey returns null and the loop throws. The outer
                // catch logs the error and the result stays 1.
                using (RegistryKey ApplicationsKey = Registry.LocalMachine.OpenSubKey(regKey, false))
                {
                    foreach (string subkey in ApplicationsKey.GetValueNames())
                    {
                        try
                        {
                            pName = (ApplicationsKey.GetValue(subkey) as string);
                            // Each value under InstalledProducts holds a product GUID that is
                            // looked up in _products.
                            if (_products[pName] != null)
                            {
                                Console.WriteLine("Product Installed: {0}", _products[pName]);
                                string sName = (_products[pName] as string);
                                if (!(sName.Contains("Foundation")))
                                {
                                    Foundation = 0;
                                }
                            }
                            else {
                                Console.WriteLine("Unknown Product: {0}", pName);
                            }
                        }
                        catch (Exception e) {
                            Console.WriteLine("Could not read key exception was {0}", e.Message);
                        }

                    }
                }
            }
            catch (Exception e) {
                Console.WriteLine("Could not open key exception was {0}", e.Message);
            }
            return Foundation;
        }

        //===================================================================================
        // Function: getFarmVersion
        //
        // Gets the version of the farm and returns it to the calling application
        //
        // INPUT:  void
        // RETURN: string - of the SharePoint version e.g. 2010.0.4824.1000
        // OUTPUT: none
        //===================================================================================
        
        public static string getFarmVersion()
        {
            string sVersion = System.Environment.Version.ToString();
            Console.WriteLine("CLR Version: {0}", sVersion);
            Console.WriteLine("strSpVersion: {0}", strSpVersion);
            return strSpVersion;
        }

        public static string getFarmVersionInternal()
        {
            string sVersion = "";
            try
            {
                SPFarm oFarm = SPFarm.Local;
                if (oFarm != null)
                {
                    sVersion = oFarm.BuildVersion.ToString();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }


            return sVersion;
        }
        //===================================================================================
        // Function: CheckCredentials
        //
        // Checks the credentials of the user running the process
        //
        // INPUT:  void
        // RETURN:  bool false or  true
        // OUTPUT: none
        //===================================================================================
        public static bool CheckCredentials(SPSite site)
        {
            bool isAdmin = true;

            try
            {
                // Reading the quota is used as a permission probe. Any exception here counts as
                // not an administrator.
                SPQuota quota = site.Quota;
            }
            catch
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        //===================================================================================
        // Function: CheckIfAdministrator
        //
        // Wrapper around the CheckCredentials
        //
        // INPUT:  void
        // RETURN:  int: 0=yes, 1=not
        // OUTPUT: none
        //===================================================================================
        public static int CheckIfAdministrator()
        {
            try
            {
                List<SPWebApplication> WebAppList = GetAllWebApplications();

                foreach (SPWebApplication webApp in WebAppList)
                {
                    foreach (SPSite site in webApp.Sites)
                    {
                        using (site)
                        {
                            // Stops at the first site collection that fails the probe. Returns 1 if
                            // any site fails, and 0 only when every site passes or none exist.
                            if (!SharePoint_Control.CheckCredentials(site))
                            {
                                return 1;
                            }
                        }
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
        }
        //===================================================================================
        // Function: GetAllWebApplications
        //
        // Gets all of the web applications 
        //
        // INPUT:  void
        // RETURN:  List<SPWebApplication>
        // OUTPUT: none
        //===================================================================================
        public static List<SPWebApplication> GetAllWebApplications()
        {
            List<SPWebApplication> WebAppList = new List<SPWebApplication>();
            try
            {
                SPFarm farm = SPFarm.Local;

                if (farm != null)
                {
                    foreach (SPService service in farm.Services)
                    {
                        if (service is SPWebService)
                        {
                            SPWebService WebSv = (SPWebService)service;

                            SPWebApplicationCollection _webApps = WebSv.WebApplications;
                            if (!_webApps.IsEmpty)
                            {
                                foreach (SPWebApplication _webApp in _webApps)
                                {
                                    WebAppList.Add(_webApp);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Raised so that callers can tell an unreachable farm apart from a farm with
                    // no web applications. The message is rethrown to the caller.
                    throw new Exception("STR_ERR_FARMCONNECTION");
                }
                return WebAppList;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
       }
        //===================================================================================
        // Function: isMultipleSPSearch
        //
        // Counts the SharePoint servers on which the search service instance is running
        //
        // INPUT:  void
        // RETURN: int - the number of online search service instances found,
        //              2 if the count could not be determined.
        // OUTPUT: none
        //===================================================================================
        public static int isMultipleSPSearch()
        {
            int iSrvCount = 0;
            String searchInstanceName = "Serve search queries over help content";
            SPSearchService srv;

            try{
                // Looks up the help-search service by its internal name. Only online instances
                // whose display name matches exactly are counted.
                srv = SPFarm.Local.Services.GetValue<SPSearchService>("SPSearch4");
                if (srv != null)
                {
                    // Look at all instance of a search service on the farm
	                SPServiceInstanceDependencyCollection srvInsDep = srv.Instances;
	                foreach (SPServiceInstance serviceInstance in srvInsDep)
	                {
		                // Look through all the instances of the search instance
		                if (serviceInstance.Status == SPObjectStatus.Online && searchInstanceName.Equals(serviceInstance.DisplayName))
		                {
		                    // If we find one which is up and running the names and remember it
		    		        iSrvCount++;
		    		        string _server = SPEncode.HtmlEncode(serviceInstance.Server.DisplayName);
		                    Console.WriteLine("serviceInstance.Server == " + _server);
		                }
	                }
                }
                Console.WriteLine("SrvCount == " + iSrvCount);
                // Inform the caller how many running search service instances were found
                return iSrvCount;

            }catch(Exception e)
            {
                Console.WriteLine(e.Message);
                // The error value 2 cannot be told apart from a real count of two instances.
                return 2; // Something went wrong, can't find out
            }
            
        }
        //===================================================================================
        // Function: GetSPShellAdmin
        //
        // Obtains a list of the users who are configured to be SPShell Admins.
        //
        // INPUT:  void
        // RETURN:  string[]
        // OUTPUT: none
        //===================================================================================
        public static string[] GetSPShellAdmin()
        {
            string[] arrFields = new string[] { "UserName" };
            Collection<PSObject> results = PowerShellMgr.RunPowershellCommand<PSObject>("Get-SPShellAdmin", null);
            string[] arrResultValues = PowerShellMgr.GetFieldValues(results, arrFields);
            return arrResultValues;
        }
        //===================================================================================
        // Function: GetSPAdminUser
        //
        // Obtains a list of the users who are farm administrators 
        //
        // INPUT:  void
        // RETURN:  string[]
        // OUTPUT: none
        //===================================================================================
        public static string[] GetSPAdminUser()
        {
            string sVersion = System.Environment.Version.ToString();
            Console.WriteLine("CLR Version: {0}", sVersion);
            // Throws if initializeSPData has not run or the admin lookup failed, because the array
            // is then null.
            for (int i = 0; i < strArrSPAdminUsers.Length; i++ )
                Console.WriteLine("strArrSPAdminUsers: {0}", strArrSPAdminUsers[i]);

            return strArrSPAdminUsers;
        }

        public static string[] GetSPAdminUserInternal()
        {
            string[] arrSPAdmins = null;
            try
            {
                List<string> adminList = new List<string>();
                // Assumes the first site of the central administration web application holds the
                // Farm Administrators group. Any failure is logged and the result is null.
                using (SPSite adminSite = SPAdministrationWebApplication.Local.Sites[0])
                using (SPWeb site = adminSite.OpenWeb())
                {
                    SPUserCollection users = site.SiteGroups["Farm Administrators"].Users;

                    foreach (SPUser user in users)
                    {
                       // Each user is recorded with user.ToString().
                       adminList.Add(user.ToString());     
                    }
                }
                arrSPAdmins = new string[adminList.Count];

                for (int i = 0; i < adminList.Count; i++ )
                {
                    arrSPAdmins[i] = adminList[i];
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return arrSPAdmins;
        }
        //===================================================================================
        // Function: GetSACrawlStatus
        //
        // Obtains the crawl status of each search service application
        //
        // INPUT:  void
        // RETURN:  string[]
        // OUTPUT: none
        //===================================================================================
        public static string[] GetSACrawlStatus()
        {
            string sVersion = System.Environment.Version.ToString();
            Console.WriteLine("CLR Version: {0}", sVersion);
            // Throws when the array is null: initializeSPData not run, no search applications
            // found, or the search step skipped.
            for (int i = 0; i < strSACrawlStatus.Length; i++)
                Console.WriteLine("strSACrawlStatus: {0}", strSACrawlStatus[i]);

            return strSACrawlStatus;
        }

        public static string[] GetSACrawlStatusInternal()
        {
            string[] arrCrawlStatus = null;
            try
            {
                // The array of application names is overwritten in place, one entry at a time,
                // with formatted status text. If an error occurs partway through, the later
                // entries keep their raw names.
                arrCrawlStatus = GetSearchApplications();
                if (arrCrawlStatus != null)
                {
                    for (int i = 0; i < arrCrawlStatus.Length; i++ )
                    {
                        string name = arrCrawlStatus[i];
                        SearchContext context = SearchContext.GetContext(name);
                        Microsoft.Office.Server.Search.Administration.Content cdb = new Microsoft.Office.Server.Search.Administration.Content(context);
                        ContentSourceCollection csc = cdb.ContentSources;
                        // Only the "Local SharePoint Sites" content source is reported. If the
                        // indexer returns null for it, the next line throws, the catch ends
                        // processing, and the partly updated array is returned.
                        ContentSource cs = csc["Local SharePoint Sites"];
                        arrCrawlStatus[i] = "Search Application: \"" + arrCrawlStatus[i] + "\" CrawlStatus: " + cs.CrawlStatus;
                        Console.WriteLine(cs.CrawlStatus);
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return arrCrawlStatus;
        }

        public static string[] GetSearchApplications()
        {
            string[] arrFields = new string[] { "Name" };
            Collection<PSObject> results = PowerShellMgr.RunPowershellCommand<PSObject>("Get-SPEnterpriseSearchServiceApplication",null);
            string[] arrResultValues = PowerShellMgr.GetFieldValues(results, arrFields);
            return arrResultValues;
        }
        //===================================================================================
        // Function: GetSAQueryStatus
        //
        // Obtains the status of the search query and site settings service
        //
        // INPUT:  void
        // RETURN:  string[]
        // OUTPUT: none
        //===================================================================================
        public static string[] GetSAQueryStatus()
        {
            string sVersion = System.Environment.Version.ToString();
            Console.WriteLine("CLR Version: {0}", sVersion);
            // Throws when the query step was skipped or the cmdlet returned nothing.
            for (int i = 0; i < strSAQueryStatus.Length; i++)
                Console.WriteLine("strSAQueryStatus: {0}", strSAQueryStatus[i]);

            return strSAQueryStatus;
        }

        public static string[] GetSAQueryStatusInternal()
        {
            string[] arrQueryStatus = null;
            string[] arrFields = new string[] { "Status" };
            Collection<PSObject> results;
            try
            {
                results = PowerShellMgr.RunPowershellCommand<PSObject>("Get-SPEnterpriseSearchQueryAndSiteSettingsService", null);
                arrQueryStatus = PowerShellMgr.GetFieldValues(results, arrFields);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return arrQueryStatus;
            }
            return arrQueryStatus;
        }
    }
}
