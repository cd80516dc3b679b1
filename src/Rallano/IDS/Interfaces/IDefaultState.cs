/*
 * Internal contract for types that can reset themselves to defaults.
 */
namespace Rallano.IDS.Interfaces
{
    internal interface IDefaultState
    {
         void SetDefaultState();
    }
}
