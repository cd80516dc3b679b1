// Stand-in of the RTSP client library, with the members the plug-in calls. It is no RTSP client:
// Connect only checks that the stream's host answers on its port and never receives video, so no
// NAL units are raised and a camera checked through it shows as unavailable.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using RtspClientSharp.Rtp;

namespace RtspClientSharp.Rtp
{
    public delegate void ReceivedNalsHandler(List<byte[]> nalUnits);
}

namespace RtspClientSharp
{
    public class RTSPClient
    {
        public enum RTP_TRANSPORT { UDP, TCP, MULTICAST, UNKNOWN }

        public enum MEDIA_REQUEST { VIDEO_ONLY, AUDIO_ONLY, VIDEO_AND_AUDIO }

        private TcpClient _connection;

        public event ReceivedNalsHandler Received_NALs;

        public void Connect(string url, RTP_TRANSPORT transport, MEDIA_REQUEST mediaRequest)
        {
            var uri = new Uri(url);
            _connection = new TcpClient(uri.Host, uri.Port == -1 ? 554 : uri.Port);
        }

        public void Stop()
        {
            _connection?.Close();
        }
    }
}
