/*
 * Holds an Exchange administrator's domain, user name and password as three plain properties in
 * one category. PropertySorter lists them as Domain, Username, Password, an order taken from
 * PropertyOrder rather than from where they are declared.
 */
using System.ComponentModel;

namespace cnfchkui
{
    [TypeConverter(typeof(PropertySorter))]
    class Exchange2003
    {
        /// <summary>
        /// All three values start as null and are stored as given, with no check on set.
        /// </summary>
        private string _username = null;
        private string _password = null;
        private string _domain = null;

        [Category("User credentials")]
        [Description("Domain for the Exchange Administrator account")]
        [PropertyOrder(0)]
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        [PropertyOrder(1)]
        [Description("Exchange Administrator user name")]
        [Category("User credentials")]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        [PropertyOrder(2)]
        [PasswordPropertyText(true)]
        [Description("Password for the Exchange Administrator")]
        [Category("User credentials")]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
    }

}
