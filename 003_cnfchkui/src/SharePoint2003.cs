/*
 * Holds the domain, user name and password of a SharePoint administrator account, with category,
 * order and description attributes that a property grid reads; all three fields start as null and
 * accept any value.
 */
using System.ComponentModel;

namespace cnfchkui
{
    [TypeConverter(typeof(PropertySorter))]
    class SharePoint2003
    {
        private string _username;
        private string _password;
        private string _domain;

        [Category("User credentials")]
        [PropertyOrder(0)]
        [Description("Domain for the SharePoint account")]
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        [Category("User credentials")]
        [PropertyOrder(1)]
        [Description("SharePoint administrator user name")]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        /// <summary>
        /// PasswordPropertyText makes a property grid mask this value with placeholder characters.
        /// </summary>
        [Category("User credentials")]
        [PropertyOrder(2)]
        [Description("Password for the SharePoint administrator")]
        [PasswordPropertyText(true)]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public SharePoint2003()
        {
        }
    }
}
