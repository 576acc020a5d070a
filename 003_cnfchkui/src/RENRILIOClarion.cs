/*
 * Holds one array's administrator credentials and two storage-processor addresses as four
 * properties, which PropertySorter lists in PropertyOrder 0 to 3 across two categories. The two
 * address properties name IPConverter as their converter, so their values are converted through it
 * rather than through the default string converter. strClariion is a public field, so it is not
 * part of the property listing.
 */
using System;
using System.ComponentModel;

namespace cnfchkui
{
    [TypeConverter(typeof(PropertySorter))]
    class RENRILIOClarion
    {
        private string _spa_ip_address = null;
        private string _spb_ip_address = null;
        private string _admin_username = null;
        private string _admin_password = null;
        public String strClariion = null;

        /// <summary>
        /// DisplayName changes only the shown label. PropertySorter sorts by the descriptor's Name,
        /// which stays the property name, such as Admin_Username.
        /// </summary>
        [PropertyOrder(0)]
        [Category("User credentials")]
        [DisplayName("User name")]
        [Description("Provide the Administrator Username")]
        public string Admin_Username
        {
            get { return _admin_username; }
            set { _admin_username = value; }
        }

        [DisplayName("Password")]
        [PasswordPropertyText(true)]
        [PropertyOrder(1)]
        [Category("User credentials")]
        [Description("Provide the Administrator Password")]
        public string Admin_Password
        {
            get { return _admin_password; }
            set { _admin_password = value; }
        }

        [PropertyOrder(2)]
        [Category("Network Configuration")]
        [DisplayName("SPA IP Address")]
        [TypeConverter(typeof(IPConverter))]
        [Description("Provide the IP address for SPa")]
        public string Spa_IP_Address
        {
            get { return _spa_ip_address; }
            set { _spa_ip_address = value; }
        }
        [DisplayName("SPB IP Address")]
        [Category("Network Configuration")]
        [Description("Provide the IP address for SPb")]
        [PropertyOrder(3)]
        [TypeConverter(typeof(IPConverter))]
        public string Spb_IP_Address
        {
            get { return _spb_ip_address; }
            set { _spb_ip_address = value; }
        }
    };

}
