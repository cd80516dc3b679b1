using System.Configuration;

namespace Rallano.IDS
{
    /// <summary>
    /// User settings that are saved whole.
    /// </summary>
    public abstract class UserSettingsBase : ApplicationSettingsBase
    {
        /// <summary>
        /// Marks every value changed before saving: Mono's settings provider stores a value that was
        /// not changed as empty.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }
    }
}
