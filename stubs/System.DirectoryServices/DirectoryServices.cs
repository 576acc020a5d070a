// Stand-in for Active Directory and its client (System.DirectoryServices), which cannot be had
// here: only the members that RENRILIO.ExchangeSupport calls. The directory is read from the LDIF
// file that the environment variable DIRECTORY_LDIF names; RootDSE is its entry with the empty DN.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.DirectoryServices
{
    public enum SearchScope { Base, OneLevel, Subtree }

    public class DirectoryEntry : IDisposable
    {
        internal readonly string DN;
        private readonly Dictionary<string, List<string>> attributes;

        // Takes LDAP://RootDSE or LDAP://<DN>; an entry that is not in the directory fails as a bind does.
        public DirectoryEntry(string path)
        {
            string dn = path.Substring("LDAP://".Length);
            DN = dn.Equals("RootDSE", StringComparison.OrdinalIgnoreCase) ? "" : dn;
            // The stub binds while constructing and throws InvalidOperationException, whereas the
            // real DirectoryEntry binds on first use, such as reading Properties, and throws
            // DirectoryServicesCOMException.
            if (!LdifDirectory.Read().TryGetValue(DN, out attributes))
            {
                throw new InvalidOperationException("There is no such object on the server: " + path);
            }
        }

        public PropertyCollection Properties
        {
            get { return new PropertyCollection(attributes); }
        }

        // The relative distinguished name, such as CN=First Storage Group
        public string Name
        {
            get { return DN.Split(',')[0]; }
        }

        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(LdifDirectory.Under(DN, SearchScope.OneLevel)); }
        }

        public void Dispose()
        {
        }
    }

    public class DirectoryEntries : IEnumerable
    {
        private readonly IEnumerable<string> dns;

        internal DirectoryEntries(IEnumerable<string> dns)
        {
            this.dns = dns;
        }

        public IEnumerator GetEnumerator()
        {
            return dns.Select(dn => new DirectoryEntry("LDAP://" + dn)).GetEnumerator();
        }
    }

    public class PropertyCollection
    {
        private readonly Dictionary<string, List<string>> attributes;

        internal PropertyCollection(Dictionary<string, List<string>> attributes)
        {
            this.attributes = attributes;
        }

        public PropertyValueCollection this[string name]
        {
            get
            {
                List<string> values;
                return new PropertyValueCollection(attributes.TryGetValue(name, out values) ? values : new List<string>());
            }
        }
    }

    public class PropertyValueCollection
    {
        private readonly List<string> values;

        internal PropertyValueCollection(List<string> values)
        {
            this.values = values;
        }

        // null without a value, the value itself for one, and an array for several
        public object Value
        {
            // Every value is the string written in the file, where the real class gives
            // schema-typed values such as integers and byte arrays, and several values come back
            // here as string[] rather than object[].
            get { return values.Count == 0 ? null : values.Count == 1 ? (object)values[0] : values.ToArray(); }
        }
    }

    public class DirectorySearcher : IDisposable
    {
        private readonly DirectoryEntry searchRoot;

        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            this.searchRoot = searchRoot;
            Filter = "(objectClass=*)";
            SearchScope = SearchScope.Subtree;
            PropertiesToLoad = new StringCollection();
        }

        public string Filter { get; set; }
        public SearchScope SearchScope { get; set; }
        public StringCollection PropertiesToLoad { get; private set; }
        /// <summary>
        /// PageSize, ClientTimeout, Asynchronous and PropertiesToLoad are kept but FindAll never
        /// reads them, unlike the real searcher, which pages results and honours the timeout.
        /// </summary>
        public int PageSize { get; set; }
        public TimeSpan ClientTimeout { get; set; }
        public bool Asynchronous { get; set; }

        public DirectoryEntry SearchRoot
        {
            get { return searchRoot; }
        }

        public void Dispose()
        {
        }

        public SearchResult FindOne()
        {
            return FindAll().Cast<SearchResult>().FirstOrDefault();
        }

        public SearchResultCollection FindAll()
        {
            Dictionary<string, Dictionary<string, List<string>>> directory = LdifDirectory.Read();
            int position = 0;
            // Only equality terms and & are parsed: filters using | or !, which a real directory
            // accepts, throw ArgumentException, and a value such as "Ex*" is compared as literal
            // text rather than as a substring pattern.
            Func<Dictionary<string, List<string>>, bool> matches = LdapFilter.Parse(Filter, ref position);
            if (position != Filter.Length)
            {
                throw new ArgumentException("The (" + Filter + ") search filter is invalid.");
            }
            return new SearchResultCollection(LdifDirectory.Under(searchRoot.DN, SearchScope)
                .Where(dn => matches(directory[dn])).Select(dn => new SearchResult(dn)).ToList());
        }
    }

    public class SearchResult
    {
        private readonly string dn;

        internal SearchResult(string dn)
        {
            this.dn = dn;
        }

        public DirectoryEntry GetDirectoryEntry()
        {
            return new DirectoryEntry("LDAP://" + dn);
        }
    }

    public class SearchResultCollection : IEnumerable, IDisposable
    {
        private readonly List<SearchResult> results;

        internal SearchResultCollection(List<SearchResult> results)
        {
            this.results = results;
        }

        public int Count
        {
            get { return results.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return results.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    // The LDIF file: entries split by blank lines, each "dn: ..." then "attribute: value" lines.
    // Names of DNs and attributes match case-insensitively.
    internal static class LdifDirectory
    {
        internal static Dictionary<string, Dictionary<string, List<string>>> Read()
        {
            string path = Environment.GetEnvironmentVariable("DIRECTORY_LDIF");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new InvalidOperationException("The server is not operational.");
            }
            var entries = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, List<string>> entry = null;
            foreach (string line in File.ReadAllLines(path))
            {
                int colon = line.IndexOf(':');
                if (line.Trim().Length == 0 || line.StartsWith("#") || colon < 0)
                {
                    entry = null;
                    continue;
                }
                string name = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (entry == null)
                {
                    entry = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                    entries[value] = entry;
                }
                else
                {
                    if (!entry.ContainsKey(name))
                    {
                        entry[name] = new List<string>();
                    }
                    entry[name].Add(value);
                }
            }
            return entries;
        }

        // The DNs in scope below baseDN, in file order
        internal static IEnumerable<string> Under(string baseDN, SearchScope scope)
        {
            foreach (string dn in Read().Keys)
            {
                bool below = baseDN.Length == 0 ? dn.Length > 0 : dn.EndsWith("," + baseDN, StringComparison.OrdinalIgnoreCase);
                string relative = below ? dn.Substring(0, dn.Length - baseDN.Length) : null;
                if (scope == SearchScope.Base ? dn.Equals(baseDN, StringComparison.OrdinalIgnoreCase)
                    : scope == SearchScope.OneLevel ? below && relative.TrimEnd(',').IndexOf(',') < 0
                    : below || dn.Equals(baseDN, StringComparison.OrdinalIgnoreCase))
                {
                    yield return dn;
                }
            }
        }
    }

    // Search filters: equality terms (attribute=value, * for any value), & of filters, and
    // redundant parentheses; \XX in a value is the character of that hexadecimal code.
    internal static class LdapFilter
    {
        internal static Func<Dictionary<string, List<string>>, bool> Parse(string filter, ref int position)
        {
            if (position >= filter.Length || filter[position] != '(')
            {
                throw new ArgumentException("The (" + filter + ") search filter is invalid.");
            }
            position++;
            Func<Dictionary<string, List<string>>, bool> result;
            if (filter[position] == '&' || filter[position] == '(')
            {
                bool and = filter[position] == '&';
                if (and) position++;
                var terms = new List<Func<Dictionary<string, List<string>>, bool>>();
                while (position < filter.Length && filter[position] == '(')
                {
                    terms.Add(Parse(filter, ref position));
                }
                if (terms.Count == 0 || (!and && terms.Count > 1))
                {
                    throw new ArgumentException("The (" + filter + ") search filter is invalid.");
                }
                result = entry => terms.All(term => term(entry));
            }
            else
            {
                int end = filter.IndexOf(')', position);
                string[] term = end < 0 ? new string[0] : filter.Substring(position, end - position).Split(new[] { '=' }, 2);
                if (term.Length != 2 || term[0].Length == 0)
                {
                    throw new ArgumentException("The (" + filter + ") search filter is invalid.");
                }
                string name = term[0];
                string value = Regex.Replace(term[1], @"\\([0-9a-fA-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
                position = end;
                result = entry => entry.ContainsKey(name) && (term[1] == "*" ||
                    entry[name].Any(v => v.Equals(value, StringComparison.OrdinalIgnoreCase)));
            }
            if (position >= filter.Length || filter[position] != ')')
            {
                throw new ArgumentException("The (" + filter + ") search filter is invalid.");
            }
            position++;
            return result;
        }
    }
}
