// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which needs IIS: only the
// members that RENRILIO.ExchangeSupport calls. It reads the applicationHost.config file that the
// environment variable IIS_APPLICATIONHOST_CONFIG names; a missing file, location or section
// fails as IIS does.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        // The configuration of a site path, such as "Default Web Site/PowerShell", from its <location> element
        // (read when asked, as IIS does, so that a missing file fails here)
        public Configuration GetWebConfiguration(string siteName)
        {
            string path = Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new FileNotFoundException("Cannot read configuration file", path);
            }
            XElement location = XDocument.Load(path).Root.Elements("location")
                .FirstOrDefault(l => string.Equals((string)l.Attribute("path"), siteName, StringComparison.OrdinalIgnoreCase));
            if (location == null)
            {
                throw new FileNotFoundException("Filename: \\\\?\\" + siteName + "\\web.config");
            }
            return new Configuration(location);
        }

        public void Dispose()
        {
        }
    }

    public sealed class Configuration
    {
        private readonly XElement location;

        internal Configuration(XElement location)
        {
            this.location = location;
        }

        // A section by its path, such as "system.webServer/security/authentication/windowsAuthentication"
        public ConfigurationSection GetSection(string sectionPath)
        {
            XElement section = location;
            foreach (string name in sectionPath.Split('/'))
            {
                section = section == null ? null : section.Element(name);
            }
            if (section == null)
            {
                throw new InvalidOperationException("The configuration section '" + sectionPath + "' cannot be read");
            }
            return new ConfigurationSection(section);
        }
    }

    public sealed class ConfigurationSection
    {
        private readonly XElement section;

        internal ConfigurationSection(XElement section)
        {
            this.section = section;
        }

        // An attribute's value: "true" and "false" as booleans, other text as it stands, null when absent
        public object this[string attributeName]
        {
            get
            {
                XAttribute attribute = section.Attribute(attributeName);
                bool flag;
                if (attribute == null)
                {
                    return null;
                }
                return bool.TryParse(attribute.Value, out flag) ? (object)flag : attribute.Value;
            }
        }
    }
}
