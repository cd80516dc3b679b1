/*
 * Contract for a camera configuration that can render itself as text.
 */
namespace Rallano.IDS.Interfaces
{
    public interface ICameraConfig
    {
        string ConvertToString();
    }
}
