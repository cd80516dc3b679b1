namespace Rallano.IDS
{
    /// <summary>
    /// User settings of the intrusion detection tab.
    /// </summary>
    public sealed class IdsSettings : ServerSettingsBase
    {
        public static IdsSettings Default { get; } = (IdsSettings)Synchronized(new IdsSettings());
    }
}
