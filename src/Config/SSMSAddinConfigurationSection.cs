/*
 * Typed access to the SSMSAddinSettings configuration section, which holds a Toad edition string
 * and a short version parsed into System.Version.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using Torritix.Common.TypeConverters;

namespace Torritix.Toad.SSMSAddin.Config
{
    public class SSMSAddinConfigurationSection : ConfigurationSection
    {
        public SSMSAddinConfigurationSection()
        {
        }

        [ConfigurationProperty("ToadEdition")]
        public String ToadEdition
        {
            get { return (string)this["ToadEdition"]; }
            set { this["ToadEdition"] = value; }
        }

        /// <summary>
        /// ShortVersionTypeConverter turns the stored text into a Version when the property is
        /// read.
        /// </summary>
        [ConfigurationProperty("ToadShortVersion")]
        [TypeConverter(typeof(ShortVersionTypeConverter))]
        public Version ToadShortVersion
        {
            get { return (Version) this["ToadShortVersion"]; }
            set { this["ToadShortVersion"] = value; }
        }

        /// <summary>
        /// OpenExeConfiguration takes an executable path and opens its associated .config file; the
        /// result is null when that file has no SSMSAddinSettings section.
        /// </summary>
        public static SSMSAddinConfigurationSection Load(String sConfigFileSpec)
        {
            Configuration configurationAny = ConfigurationManager.OpenExeConfiguration(sConfigFileSpec);
            return (SSMSAddinConfigurationSection)configurationAny.GetSection("SSMSAddinSettings");
        }
    }
}
