namespace MCDx7000_FactorySettingsEditor
{
    /// <summary>
    /// The numeric values are kept explicit so each member maps to a fixed value.
    /// </summary>
    public enum Codec
    {
        MJPEG = 0,
        H264 = 1
    }

    public enum Mirror
    {
        NoMirror = 0,
        Horizontal = 1,
        Vertrical = 2,
        Both = 3
    }

    public enum TimeSyncEnum
    {
        None,
        gPTP,
        PTP
    }

    public enum TransportProtocolEnum
    {
        RTP,
        RTSP,
        AVB
    }
}
