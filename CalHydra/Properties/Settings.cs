/*
 * Keeps per-user settings through the .NET application settings system; each property reads and
 * writes the entry named after itself, and the attributes give its user scope and default text.
 */
using System;
using System.Configuration;

namespace CalHydra.Properties
{
    /// <summary>
    /// The user's settings, kept between runs.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by Synchronized so that it is thread-safe.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// 0 means unset.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double ApplicationScaling
        {
            // The default "0" is converted to a double, so an unset scaling reads as 0.
            get => (double)this[nameof(ApplicationScaling)];
            set => this[nameof(ApplicationScaling)] = value;
        }

        /// <summary>
        /// True until the terms of use are accepted.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool AcceptanceWizardFirstRun
        {
            get => (bool)this[nameof(AcceptanceWizardFirstRun)];
            set => this[nameof(AcceptanceWizardFirstRun)] = value;
        }

        [UserScopedSetting]
        public DateTime TimeStampOfAcceptance
        {
            get => (DateTime)this[nameof(TimeStampOfAcceptance)];
            set => this[nameof(TimeStampOfAcceptance)] = value;
        }
    }
}
