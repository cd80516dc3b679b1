/*
 * Pairs a frame's name with its raw image bytes.
 */
namespace Rallano.IDS.Interfaces
{
    public struct FrameData
    {
        public string FrameName;
        public byte[] FrameByteArray;
    }
}
