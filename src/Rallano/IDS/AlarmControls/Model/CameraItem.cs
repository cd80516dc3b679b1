namespace Rallano.IDS.AlarmControls.Model
{
    using System.Runtime.CompilerServices;
    using VideoOS.Platform;

    /// <summary>
    /// A camera the operator can choose, with its platform FQID and check state.
    /// </summary>
    public class CameraItem
    {
        public FQID Id { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
