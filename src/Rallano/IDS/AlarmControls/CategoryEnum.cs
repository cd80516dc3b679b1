/*
 * The category each tab view model passes to its base: IDS or OCS.
 */
namespace Rallano.IDS.AlarmControls
{
    public enum CategoryEnum
    {
        IDS,
        OCS
    }
}
