/*
 * Checks that CameraSetting writes and reads its fixed-size file form, and which values its
 * setters change. One test writes a full camera, reads it back and writes it again to compare the
 * bytes. Others set out-of-range values and check the stored result, including how TimeSync,
 * TransportProtocol and EnableSomeIp change one another.
 */
using System;
using System.Net;
using MCDx7000_FactorySettingsEditor;
using MCDx7000_FactorySettingsEditor.Converter;
using Xunit;

public class CameraSettingTests
{
    [Fact]
    public void FileLayoutReadsBackToTheSameBytes()
    {
        // Every field is set to a non-default value so that any field the reader drops changes the
        // second byte array.
        var camera = new CameraSetting
        {
            Name = "RearLeft",
            Ip = IPAddress.Parse("192.168.1.20"),
            Netmask = IPAddress.Parse("255.255.0.0"),
            DestionationIp = IPAddress.Parse("239.0.0.20"),
            StreamingPort = 9100,
            Codec = Codec.H264,
            Bitrate = 10,
            Cropping = new Cropping(8, 16, 1280, 720),
            Resolution = new Resolution(1280, 720),
            FrameRate = 25,
            MirroringHor = true,
            MirroringVer = true,
            EnableSomeIp = true,
            SomeIpSdPort = 30490,
            SomeIpPort = 30501,
            TimeSync = TimeSyncEnum.gPTP,
            LiveIndicator = LiveIndicatorPosition.BottomRight,
            AControl = "ac-1",
            VlanId = 42
        };
        byte[] bytes = camera.ToFactoryDefault();

        // The file form is 216 bytes, and reading it back must restore every byte that was
        // written.
        Assert.Equal(216, bytes.Length);
        Assert.Equal(bytes, CameraSetting.FromFactoryDefault(bytes).ToFactoryDefault());
    }

    [Fact]
    public void FixedFieldsNamesAndFileNamesComeOutWhole()
    {
        byte[] bytes = new CameraSetting().ToFactoryDefault();
        // Even a default camera has these fixed bytes at offsets 60 to 61 and 173 to 176.
        Assert.Equal(new byte[] { 0xC3, 0x54 }, bytes[60..62]);
        Assert.Equal(new byte[] { 0x07, 0x80, 0x04, 0x38 }, bytes[173..177]);

        string name = new string('x', 32);
        // A 32-character name exactly fills its field and must come back whole.
        Assert.Equal(name, CameraSetting.FromFactoryDefault(new CameraSetting { Name = name }.ToFactoryDefault()).Name);
        Assert.Equal("cam.bin", new CameraSetting { FileName = "cam.bin " }.FileName);
    }

    [Fact]
    public void SettersKeepValuesInTheirRules()
    {
        var camera = new CameraSetting { FrameRate = 31, Gamma = 1, Brightness = 15, Sharpness = 101 };
        // Frame rate 31 becomes 30, gamma 1 becomes 11, brightness 15 becomes 10 and sharpness 101
        // becomes 30.
        Assert.Equal(new ushort[] { 30, 11, 10, 30 }, new[] { camera.FrameRate, camera.Gamma, camera.Brightness, camera.Sharpness });

        camera.Name = new string('n', 40);
        Assert.Equal(32, camera.Name.Length);
        Assert.Throws<ArgumentException>(() => camera.Ip = IPAddress.Parse("127.0.0.1"));
        camera.Netmask = IPAddress.Parse("255.0.255.0");
        Assert.Equal(IPAddress.Parse("255.255.255.0"), camera.Netmask);

        camera.Cropping = new Cropping(3, 9, 1285, 723);
        // Cropping 3, 9, 1285, 723 snaps to 0, 8, 1280, 720, and resolution 645 by 363 becomes 640
        // by 360.
        Assert.Equal("0, 8, 1280, 720", camera.Cropping.ToString());
        camera.Resolution = new Resolution(645, 363);
        Assert.Equal("640, 360", camera.Resolution.ToString());
        camera.Resolution = new Resolution(1280, 720);
        camera.Cropping = new Cropping(800, 0, 1200, 1080);
        // This crop becomes the full 1920 by 1080 frame, while the resolution stays 1280 by 720.
        Assert.Equal("0, 0, 1920, 1080", camera.Cropping.ToString());
        Assert.Equal("1280, 720", camera.Resolution.ToString());

        camera.TimeSync = TimeSyncEnum.PTP;
        // Picking PTP also sets the protocol to AVB, and picking RTSP turns off SOME/IP and
        // streaming.
        Assert.Equal(TransportProtocolEnum.AVB, camera.TransportProtocol);
        camera.EnableSomeIp = true;
        camera.TransportProtocol = TransportProtocolEnum.RTSP;
        Assert.Equal(TransportProtocolEnum.RTSP, camera.TransportProtocol);
        Assert.False(camera.EnableSomeIp);
        Assert.False(camera.EnableStream);

        camera.Name = "Side";
        Assert.Equal("FD_" + camera.Hash + "_Side.bin", camera.FileName);
    }

    [Fact]
    public void FrameRateRegisterTableRoundTrips()
    {
        // Each rate from 1 to 30 must map to a register value and back, and an unknown register
        // gives 0.
        for (ushort fps = 1; fps <= 30; fps++)
            Assert.Equal(fps, FpsToReg.FromReg(FpsToReg.ToReg(fps)));
        Assert.Equal(0, FpsToReg.FromReg(0x1234));
    }
}
