/*
 * Holds the settings collected by the UI: three Exchange credential properties, listed through
 * PropertySorter in the order 0, 1, 2 given by PropertyOrder, plus public flag, text, list and
 * count fields. TypeDescriptor reports properties but not fields, so only the three credentials
 * appear in the sorted property listing, and the fields are read and written directly.
 */
using System.ComponentModel;
using System.Collections.Specialized;


namespace cnfchkui
{
    /// <summary>
    /// PropertySorter sorts these properties by their PropertyOrder values, and a property without
    /// that attribute would sort as order 0.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class ConfigData
    {
        [PropertyOrder(0)]
        [Category("Microsoft Exchange")]
        [Description("Domain for the Exchange Administrator account")]
        public string ExchangeDomain
        {
            get { return _exchg_domain; }
            set { _exchg_domain = value; }
        }

        [Description("Exchange Administrator user name")]
        [PropertyOrder(1)]
        [Category("Microsoft Exchange")]
        public string ExchangeUsername
        {
            get{ return _exchg_username; }
            set{ _exchg_username = value; }
        }
        /// <summary>
        /// PasswordPropertyText only marks the value for masked display, and the string itself is
        /// stored as plain text.
        /// </summary>
        [Category("Microsoft Exchange")]
        [Description("Password for the Exchange Administrator")]
        [PasswordPropertyText(true)]
        [PropertyOrder(2)]
        public string ExchangePassword
        {
            get { return _exchg_password; }
            set { _exchg_password = value; }
        }
        /// <summary>
        /// Each backing field starts as null, so a property reads null until it is set.
        /// </summary>
        private string _exchg_username   = null;
        private string _exchg_password   = null;
        private string _exchg_domain     = null;            
        public bool   bExchgInfo         = false;
        public bool   bSpInfo            = false;        
        public bool   bAppHost           = false;
        public bool   bSql               = false;
        public bool   bHyperv            = false;
        public bool   bSymm              = false;
        public string strNMMVersion      = null;
        public string strCmdLine         = null;
        /// <summary>
        /// ArrayList is untyped, so its elements come back as object and must be cast.
        /// </summary>
        public System.Collections.ArrayList lstClariionCfg        = null;
        public StringCollection lstClariionSelection = null;
        public int    nClariionCount     = 0;
        public bool    bProxy            = false;
        public int    nExeRetVal         = 0;
    }
}
