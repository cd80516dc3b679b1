/*
 * Pairs a frame's name with its raw bytes; copies share the same array.
 */
namespace AlarmPreview.Interfaces
{
    public struct FrameData
    {
        public string FrameName;
        public byte[] FrameByteArray;
    }
}
