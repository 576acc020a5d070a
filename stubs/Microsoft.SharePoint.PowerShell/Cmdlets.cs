// Part of the SharePoint farm stand-in: the snap-in Microsoft.SharePoint.PowerShell with the three
// cmdlets that RENRILIO.SharePoint_Control runs, reading the same farm file (SHAREPOINT_FARM).
using System;
using System.Xml.Linq;
using System.Management.Automation;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.PowerShell
{
    public abstract class SPFarmCmdlet : Cmdlet
    {
        private readonly string element;

        protected SPFarmCmdlet(string element)
        {
            this.element = element;
        }

        // Writes one object for each element of that name in the farm file
        protected override void ProcessRecord()
        {
            SPFarm farm = SPFarm.Local;
            if (farm == null)
            {
                throw new InvalidOperationException("Cannot access the local farm.");
            }
            foreach (XElement item in farm.Xml.Elements(element))
            {
                WriteObject(Output(item));
            }
        }

        /// <summary>
        /// Each record written is an anonymous object with the one property read from the farm
        /// file, where the real cmdlets write typed SharePoint objects with many more properties.
        /// </summary>
        protected abstract object Output(XElement item);
    }

    [Cmdlet("Get", "SPShellAdmin")]
    public class GetSPShellAdmin : SPFarmCmdlet
    {
        public GetSPShellAdmin() : base("ShellAdmin")
        {
        }

        protected override object Output(XElement item)
        {
            return new { UserName = (string)item.Attribute("UserName") };
        }
    }

    [Cmdlet("Get", "SPEnterpriseSearchServiceApplication")]
    public class GetSPEnterpriseSearchServiceApplication : SPFarmCmdlet
    {
        public GetSPEnterpriseSearchServiceApplication() : base("SearchApplication")
        {
        }

        protected override object Output(XElement item)
        {
            return new { Name = (string)item.Attribute("Name") };
        }
    }

    [Cmdlet("Get", "SPEnterpriseSearchQueryAndSiteSettingsService")]
    public class GetSPEnterpriseSearchQueryAndSiteSettingsService : SPFarmCmdlet
    {
        public GetSPEnterpriseSearchQueryAndSiteSettingsService() : base("QueryAndSiteSettingsService")
        {
        }

        protected override object Output(XElement item)
        {
            return new { Status = (SPObjectStatus)Enum.Parse(typeof(SPObjectStatus), (string)item.Attribute("Status")) };
        }
    }
}
