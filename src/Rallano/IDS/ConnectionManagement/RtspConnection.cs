/*
 * Checks each camera for reachability over RTSP. Each check runs on the thread pool.
 * CamerasChecked is then raised on the WPF dispatcher, whether or not video arrived, so listeners
 * can compare CheckedCamerasCount with the number of checks they started.
 */
using RtspClientSharp.Rtp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Environment = VideoOS.Platform.Login.Environment;
using RtspClientSharp;

namespace Rallano.IDS.ConnectionManagement
{
    /// <summary>
    /// Probes each camera's RTSP source on a task of its own and keeps a running count of those that
    /// delivered video.
    /// </summary>
    public class RtspConnection
    {
        private int _checkedCamerasCount = 0;
        public int CheckedCamerasCount { get => _checkedCamerasCount; }
        public event EventHandler CamerasChecked;
        public void CheckForCameras(Models.CameraItem camera)
        {
            Task.Run(() =>
            {
                if (CheckOne(camera.RtspSource))
                    Interlocked.Increment(ref _checkedCamerasCount);
                Application.Current.Dispatcher.Invoke(() =>
                    CamerasChecked?.Invoke(this, EventArgs.Empty));
            });

        }
        private bool CheckOne(string uri)
        {
            var c = new RTSPClient();
            try
            {
                var isConnected = false;
                c.Received_NALs += (List<byte[]> nal_units) =>
                { isConnected = true; };

                c.Connect(uri, RTSPClient.RTP_TRANSPORT.TCP, RTSPClient.MEDIA_REQUEST.VIDEO_ONLY);
                // A camera counts as reachable only if a NAL unit arrives within this fixed 700 ms
                // wait after Connect; slower streams count as unreachable.
                Thread.Sleep(700);
                return isConnected;
            }
            finally
            {
                // The client is stopped on every path, including when Connect throws.
                c.Stop();
            }
        }
    }
}
