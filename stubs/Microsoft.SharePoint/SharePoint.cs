// Stand-in for the SharePoint farm's server object model (Microsoft.SharePoint and
// Microsoft.Office.Server.Search), which cannot be had here: only the members that
// RENRILIO.SharePoint_Control calls. The farm is read from the XML file that the environment
// variable SHAREPOINT_FARM names; without it SPFarm.Local is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Search.Administration;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private readonly XElement xml;

        internal SPSite(XElement xml)
        {
            this.xml = xml;
        }

        // Throws for a site whose quota the user may not read (QuotaReadable="false")
        public SPQuota Quota
        {
            get
            {
                if ((bool?)xml.Attribute("QuotaReadable") == false)
                {
                    throw new UnauthorizedAccessException("Access denied.");
                }
                return new SPQuota();
            }
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(xml);
        }

        // A site read from the farm file holds nothing to release
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// SPQuota carries no members in this stub, unlike the real class, which exposes limits such as
    /// StorageMaximumLevel and StorageWarningLevel.
    /// </summary>
    public class SPQuota
    {
    }

    public class SPWeb : IDisposable
    {
        private readonly XElement xml;

        internal SPWeb(XElement xml)
        {
            this.xml = xml;
        }

        /// <summary>
        /// SiteGroups is a Dictionary here, so an unknown name throws KeyNotFoundException and a
        /// repeated Name attribute in the file throws ArgumentException; the real property is an
        /// SPGroupCollection.
        /// </summary>
        public Dictionary<string, SPGroup> SiteGroups
        {
            get { return xml.Elements("Group").ToDictionary(g => (string)g.Attribute("Name"), g => new SPGroup(g)); }
        }

        public void Dispose()
        {
        }
    }

    public class SPGroup
    {
        private readonly XElement xml;

        internal SPGroup(XElement xml)
        {
            this.xml = xml;
        }

        public SPUserCollection Users
        {
            get { return new SPUserCollection(xml.Elements("User").Select(u => new SPUser((string)u.Attribute("Login")))); }
        }
    }

    public class SPUserCollection : List<SPUser>
    {
        internal SPUserCollection(IEnumerable<SPUser> users) : base(users)
        {
        }
    }

    public class SPUser
    {
        private readonly string loginName;

        internal SPUser(string loginName)
        {
            this.loginName = loginName;
        }

        public override string ToString()
        {
            return loginName;
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public enum SPObjectStatus { Online, Disabled, Offline, Unprovisioning, Provisioning, Upgrading }

    public sealed class SPFarm
    {
        internal readonly XElement Xml;

        private SPFarm(XElement xml)
        {
            Xml = xml;
        }

        // The farm that the file names, read anew at each call
        public static SPFarm Local
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SHAREPOINT_FARM");
                return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new SPFarm(XDocument.Load(path).Root);
            }
        }

        public Version BuildVersion
        {
            // A farm file without a BuildVersion attribute makes this throw, because new
            // Version(null) gives ArgumentNullException, unlike the real property, which reads the
            // installed farm's build.
            get { return new Version((string)Xml.Attribute("BuildVersion")); }
        }

        public List<SPServer> Servers
        {
            get { return Xml.Elements("Server").Select(s => new SPServer((string)s.Attribute("Name"))).ToList(); }
        }

        public SPServiceCollection Services
        {
            get
            {
                SPServiceCollection services = new SPServiceCollection();
                services.Add(new SPWebService(Xml));
                services.AddRange(Xml.Elements("SearchService").Select(s => new SPSearchService(s)));
                return services;
            }
        }
    }

    public class SPServer
    {
        internal SPServer(string name)
        {
            DisplayName = name;
        }

        public string DisplayName { get; private set; }
    }

    public class SPService
    {
        internal SPService(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SPServiceCollection : List<SPService>
    {
        // The service of that type and name, or null
        public T GetValue<T>(string name) where T : SPService
        {
            return this.OfType<T>().FirstOrDefault(s => s.Name == name);
        }
    }

    // The content service, holding the farm's web applications
    public class SPWebService : SPService
    {
        private readonly XElement farm;

        internal SPWebService(XElement farm) : base("")
        {
            this.farm = farm;
        }

        public SPWebApplicationCollection WebApplications
        {
            get { return new SPWebApplicationCollection(farm.Elements("WebApplication").Select(w => new SPWebApplication(w))); }
        }
    }

    public class SPWebApplicationCollection : List<SPWebApplication>
    {
        internal SPWebApplicationCollection(IEnumerable<SPWebApplication> webApplications) : base(webApplications)
        {
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }
    }

    public class SPWebApplication
    {
        private readonly XElement xml;

        internal SPWebApplication(XElement xml)
        {
            this.xml = xml;
        }

        public List<SPSite> Sites
        {
            get { return xml.Elements("Site").Select(s => new SPSite(s)).ToList(); }
        }
    }

    // Central administration, the farm's CentralAdministration element
    public class SPAdministrationWebApplication : SPWebApplication
    {
        private SPAdministrationWebApplication(XElement xml) : base(xml)
        {
        }

        public static SPAdministrationWebApplication Local
        {
            get
            {
                SPFarm farm = SPFarm.Local;
                return farm == null ? null : new SPAdministrationWebApplication(farm.Xml.Element("CentralAdministration"));
            }
        }
    }

    public class SPServiceInstanceDependencyCollection : List<SPServiceInstance>
    {
        internal SPServiceInstanceDependencyCollection(IEnumerable<SPServiceInstance> instances) : base(instances)
        {
        }
    }

    public class SPServiceInstance
    {
        internal SPServiceInstance(XElement xml)
        {
            // Enum.Parse throws here for an instance whose Status attribute is missing or names no
            // SPObjectStatus value, while the real class reads its status from the farm rather
            // than from text.
            Status = (SPObjectStatus)Enum.Parse(typeof(SPObjectStatus), (string)xml.Attribute("Status"));
            DisplayName = (string)xml.Attribute("DisplayName");
            // Server is a new SPServer holding only the display name, where the real property
            // returns the farm's server object.
            Server = new SPServer((string)xml.Attribute("Server"));
        }

        public SPObjectStatus Status { get; private set; }
        public string DisplayName { get; private set; }
        public SPServer Server { get; private set; }
    }
}

namespace Microsoft.SharePoint.Search.Administration
{
    public class SPSearchService : SPService
    {
        private readonly XElement xml;

        internal SPSearchService(XElement xml) : base((string)xml.Attribute("Name"))
        {
            this.xml = xml;
        }

        public SPServiceInstanceDependencyCollection Instances
        {
            get { return new SPServiceInstanceDependencyCollection(xml.Elements("Instance").Select(i => new SPServiceInstance(i))); }
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        public static string HtmlEncode(string keyword)
        {
            return WebUtility.HtmlEncode(keyword);
        }
    }
}

namespace Microsoft.Office.Server.Search.Administration
{
    // A search service application of the farm, by name
    public class SearchContext
    {
        internal readonly XElement Xml;

        private SearchContext(XElement xml)
        {
            Xml = xml;
        }

        public static SearchContext GetContext(string searchApplicationName)
        {
            SPFarm farm = SPFarm.Local;
            XElement application = farm == null ? null : farm.Xml.Elements("SearchApplication")
                .FirstOrDefault(a => (string)a.Attribute("Name") == searchApplicationName);
            if (application == null)
            {
                throw new ArgumentException("No search service application named " + searchApplicationName);
            }
            return new SearchContext(application);
        }
    }

    public class Content
    {
        private readonly SearchContext context;

        public Content(SearchContext context)
        {
            this.context = context;
        }

        public ContentSourceCollection ContentSources
        {
            get { return new ContentSourceCollection(context.Xml); }
        }
    }

    public class ContentSourceCollection
    {
        private readonly XElement application;

        internal ContentSourceCollection(XElement application)
        {
            this.application = application;
        }

        // null when the application has no content source of that name
        public ContentSource this[string name]
        {
            get
            {
                XElement source = application.Elements("ContentSource").FirstOrDefault(s => (string)s.Attribute("Name") == name);
                return source == null ? null : new ContentSource((string)source.Attribute("CrawlStatus"));
            }
        }
    }

    public class ContentSource
    {
        internal ContentSource(string crawlStatus)
        {
            CrawlStatus = crawlStatus;
        }

        /// <summary>
        /// CrawlStatus is the attribute's text here, while the real property is of the enumeration
        /// type CrawlStatus.
        /// </summary>
        public string CrawlStatus { get; private set; }
    }
}
