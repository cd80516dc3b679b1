/*
 * Adds the occupancy counting tab's counting values to the shared server settings. Each value is
 * an int stored under its property name, with its default taken from the attribute.
 */
using System.Configuration;

namespace Rallano.IDS
{
    /// <summary>
    /// User settings of the occupancy counting tab, with its alarm thresholds.
    /// </summary>
    public sealed class OcsSettings : ServerSettingsBase
    {
        public static OcsSettings Default { get; } = (OcsSettings)Synchronized(new OcsSettings());

        /// <summary>
        /// The defaults are a maximum of 100, a warning at 80 and a count starting at 0; nothing
        /// here checks that the warning stays below the maximum.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100")]
        public int MaxThreshold { get => (int)this[nameof(MaxThreshold)]; set => this[nameof(MaxThreshold)] = value; }

        [UserScopedSetting, DefaultSettingValue("80")]
        public int WarningThreshold { get => (int)this[nameof(WarningThreshold)]; set => this[nameof(WarningThreshold)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int StartingPoint { get => (int)this[nameof(StartingPoint)]; set => this[nameof(StartingPoint)] = value; }
    }
}
