// Stand-in of the SDK's live JPEG source (VideoOS.Platform.Live): after Init it raises LiveContentEvent
// with a blank JPEG frame of the asked size at the FPS asked, until Close.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using VideoOS.Platform.Util.AdaptiveStreaming;

namespace VideoOS.Platform.Util.AdaptiveStreaming
{
    public enum StreamSelectionType { Default, ClosestResolution }

    public class StreamSelectionParams
    {
        public StreamSelectionType StreamSelectionType { get; set; }

        /// <summary>The source's own Width and Height give the frame size here.</summary>
        public void SetStreamAdaptiveResolution(int width, int height) { }
    }
}

namespace VideoOS.Platform.Live
{
    public class LiveSourceContent : IDisposable
    {
        public LiveSourceContent(byte[] content) { Content = content; }
        public byte[] Content { get; private set; }
        public void Dispose() { Content = new byte[0]; }
    }

    public class LiveContentEventArgs : EventArgs
    {
        public LiveContentEventArgs(LiveSourceContent content) { LiveContent = content; }
        public LiveSourceContent LiveContent { get; }
    }

    public class JPEGLiveSource
    {
        private Timer _timer;

        public JPEGLiveSource(Item item) { Item = item; }

        public Item Item { get; }
        public int Width { get; set; } = 320;
        public int Height { get; set; } = 240;
        public int FPS { get; set; } = 1;
        public bool LiveModeStart { get; set; }
        public StreamSelectionParams StreamSelectionParams { get; } = new StreamSelectionParams();
        public event EventHandler LiveContentEvent;

        public void SetWidthHeight() { }

        public void SetKeepAspectRatio(bool keepAspectRatio, bool fillBackground) { }

        public void Init()
        {
            var period = 1000 / Math.Max(1, FPS);
            _timer = new Timer(_ => LiveContentEvent?.Invoke(this, new LiveContentEventArgs(new LiveSourceContent(Frame()))), null, period, period);
        }

        public void Close()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private byte[] Frame()
        {
            using (var bitmap = new Bitmap(Width, Height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}

namespace VideoOS.Platform.Login
{
    /// <summary>The login environment; nothing of the plug-in reads it.</summary>
    public class Environment
    {
    }
}
