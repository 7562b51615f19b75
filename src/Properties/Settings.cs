using System.Configuration;

namespace Zalvario.Rps.Reporting.Pelletor.Properties
{
    /// <summary>
    /// The user's login preferences, kept from one run to the next.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// The settings of this program.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The data source last logged in to.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Datasource
        {
            get => (string)this[nameof(Datasource)];
            set => this[nameof(Datasource)] = value;
        }

        /// <summary>
        /// The authentication type last used.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Authentication
        {
            get => (int)this[nameof(Authentication)];
            set => this[nameof(Authentication)] = value;
        }

        /// <summary>
        /// The SQL user id last used.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UserId
        {
            get => (string)this[nameof(UserId)];
            set => this[nameof(UserId)] = value;
        }

        /// <summary>
        /// The Dynamics GP system database.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("DYNAMICS")]
        public string SystemDatabase
        {
            get => (string)this[nameof(SystemDatabase)];
            set => this[nameof(SystemDatabase)] = value;
        }
    }
}
