/*
 * Holds one camera's factory-default configuration as change-notifying properties and converts it
 * to and from a fixed 216-byte block. Each change that SetField reports serializes the whole block
 * with ToFactoryDefault, hashes it with an sdbm-style checksum over a 2048-byte padded copy, and
 * rebuilds FileName from that hash and Name. Several setters clamp their input or change other
 * settings: transport protocol, streaming, SOME/IP and time sync reset one another. Because of
 * that, the order of assignments in Clone and in the byte parser decides the final state. The
 * enums at the end define the byte values written for those settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using MCDx7000_FactorySettingsEditor;
using System.Windows.Media.Media3D;

namespace MCDx7000_FactorySettingsEditor
{
    /// <summary>
    /// Setter side effects run on every assignment, including object initializers, so a new
    /// instance built with assignments can end up different from the values assigned when the
    /// setters interact.
    /// </summary>
    public class CameraSetting : MCDx7000_FactorySettingsEditor.Model.ModelBase
    {
        /// <summary>
        /// Widths, heights and crop offsets are rounded down to a multiple of this, e.g. a height
        /// of 1085 becomes 1080.
        /// </summary>
        const ushort resolutionStepSize = 8;
        const ushort maxResX = 1920;
        const ushort maxResY = 1080;
        /// <summary>
        /// One raw bitrate unit in the block equals 16000 of Bitrate×1,000,000, so Bitrate 20 is
        /// stored as 20,000,000 / 16000 = 1250.
        /// </summary>
        const int compressionStepSize = 16000;
        

        /// <summary>
        /// Runs the base assignment and then, only when it reports a change, refreshes Hash and
        /// FileName from the freshly serialized bytes, so the identifier always follows the current
        /// settings.
        /// </summary>
        protected override bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            bool setField = base.SetField(ref field, value, propertyName);

            // FileName is itself assigned below; without this early return, each FileName
            // assignment would serialize, rehash and set FileName again.
            if (propertyName == "FileName")
                return setField;

            //Update identifier label
            if (setField)
            {
                // The Hash assignment also comes back through this method under the name "Hash";
                // the hashed bytes contain neither Hash nor FileName.
                Hash = hashIspConfig(this.ToFactoryDefault());
                // The FileName setter still cleans this value, e.g. Hash "1A2B" and Name "Camera
                // Front" give "FD_1A2B_CameraFront.bin"; it already ends in .bin, so no second
                // extension is added.
                FileName = "FD_" + Hash + "_" + Name + ".bin";
            }

            return setField;
        }

        public override string ToString()
        {
            return Name + "_" + Ip?.ToString() + "_" + StreamingPort + "_" + DestionationIp?.ToString() ;
        }

        //Unique ID
        private string FileNameProperty = "FactoryDefaults.bin";
        /// <summary>
        /// Normalizes every assigned name to a usable .bin file name; the default is used for null,
        /// empty or whitespace-only input.
        /// </summary>
        public string FileName {
            get
            {
                return FileNameProperty;       
            }
            set
            {
                if(String.IsNullOrWhiteSpace(value))
                {
                    value = "FactoryDefaults.bin";
                }
                

                char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
                // The character set comes from the platform, so results can differ by OS; '/' is
                // removed everywhere, e.g. "Front/Cam 1" becomes "FrontCam1.bin" after the steps
                // below.
                value = new string(value.Where(c => !invalidChars.Contains(c)).ToArray());


                //Automatically remove spaces
                value = value.Replace(" ", "");

                // The check ignores case, so "cam.BIN" is kept as is, while "cam.bin.txt" becomes
                // "cam.bin.txt.bin".
                if (!value.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))
                    value += ".bin";

                // The "FileName" property name makes SetField return before rehashing, which ends
                // the loop with the SetField override.
                SetField(ref FileNameProperty, value);
            }
        }

        private TransportProtocolEnum TransPortprotocolProperty;
        /// <summary>
        /// The dependent settings are changed before this field is stored, so the EnableStream and
        /// EnableSomeIp setters called here still see the previous protocol.
        /// </summary>
        public TransportProtocolEnum TransportProtocol
        {
            get
            {
                return this.TransPortprotocolProperty;
            }
            set
            {
                // RTSP switches off streaming, SOME/IP and time sync together.
                if(value == TransportProtocolEnum.RTSP)
                {
                    EnableSomeIp = false;
                    EnableStream = false;
                    TimeSync = TimeSyncEnum.None;
                }

                // RTP only clears time sync; AVB is stored without touching the other settings.
                if( value == TransportProtocolEnum.RTP)
                {
                    TimeSync = TimeSyncEnum.None;
                }

                SetField(ref TransPortprotocolProperty, value);
            }
        }

        private TimeSyncEnum TimeSyncProp;
        public TimeSyncEnum TimeSync
        {
            get
            {
                return this.TimeSyncProp;
            }
            set
            {
                // Any time sync mode other than None forces AVB, and AVB is the one protocol whose
                // setter does not reset TimeSync, so the new mode survives.
                if( value != TimeSyncEnum.None)
                {
                    this.TransportProtocol = TransportProtocolEnum.AVB;
                }

                SetField(ref TimeSyncProp, value);
            }
        }

        private string AControlProperty = "";
        public string AControl
        {
            get
            {
                return AControlProperty;
            }
            set
            {
                SetField(ref AControlProperty, value);
            }
        }

        private ushort VlanIdProperty;
        public ushort VlanId
        {
            get
            {
                return VlanIdProperty;
            }
            set
            {
                SetField(ref VlanIdProperty, value);
            }
        }

        //N_32
        private string NameProperty = "CameraFront";
        /// <summary>
        /// Value must not be null, because Length is read first. More than 32 characters are cut to
        /// 32, which matches the 32 bytes from 16 to 47 that ToFactoryDefault reserves for the
        /// name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.NameProperty;
            }
            set
            {
                if (value.Length > 32)
                {
                    value = new string(value.Take(32).ToArray());
                }
                // This file name lasts only until SetField below reports a change for Name, which
                // replaces it with the "FD_<hash>_<name>.bin" form.
                this.FileName = "FactoryDefault_" + value;
                SetField(ref NameProperty, value);
            }
        }

        //Mirroring
        private Mirror MirroringProperty;
        public Mirror Mirroring
        {
            get
            {
                return MirroringProperty;
            }
            set
            {
                SetField(ref MirroringProperty, value);
            }
        }

        private bool MirrorHorProperty;
        public bool MirroringHor
        {
            get
            {
                return MirrorHorProperty;
            }
            set
            {
                SetField(ref MirrorHorProperty, value);
            }
        }

        private bool MirrorVerProperty;
        public bool MirroringVer
        {
            get
            {
                return MirrorVerProperty;
            }
            set
            {
                SetField(ref MirrorVerProperty, value);
            }
        }

        //Monochrome
        private bool MonochromeProperty;
        public bool Monochrome
        {
            get
            {
                return MonochromeProperty;
            }
            set
            {
                SetField(ref MonochromeProperty, value);
            }
        }

        //FrameRate
        private ushort FrameRateProperty = 30;
        public ushort FrameRate
        {
            get
            {
                return FrameRateProperty;
            }
            set
            {
                // Values of 0 or above 30, e.g. 60, fall back to 30.
                if(value<1 || value > 30)
                {
                    value = 30;
                }
                SetField(ref FrameRateProperty, value);
            }
        }

        //Manual Settings
        private bool ManualContrastProperty;
        public bool ManualContrast
        {
            get
            {
                return ManualContrastProperty;
            }
            set
            {
                SetField(ref ManualContrastProperty, value);
            }
        }

        private string HashProperty;
        /// <summary>
        /// Uppercase hex of the checksum, without zero padding; it stays null on a new instance
        /// until the first reported change.
        /// </summary>
        public string Hash
        {
            get
            {
                return HashProperty;
            }
            set
            {
                SetField(ref HashProperty, value);
            }
        }

        private bool ManualBrightnessProperty;
        public bool ManualBrightness
        {
            get
            {
                return ManualBrightnessProperty;
            }
            set
            {
                SetField(ref ManualBrightnessProperty, value);
            }
        }

        private bool ManualSharpnessProperty;
        public bool ManualSharpness
        {
            get
            {
                return ManualSharpnessProperty;
            }
            set
            {
                SetField(ref ManualSharpnessProperty, value);
            }
        }

        //Gamma
        private ushort GammaProperty = 22;
        public ushort Gamma
        {
            get
            {
                return GammaProperty;
            }
            set
            {
                // Values outside 2..50 become 11, not the initial 22, e.g. 1 or 51 both store 11.
                if(value < 2 || value > 50)
                {
                    value = 11;
                }
                SetField(ref GammaProperty, value);
            }
        }

        //Brightness
        private ushort BrightnessProperty = 12;
        public ushort Brightness
        {
            get
            {
                return BrightnessProperty;
            }
            set
            {
                // Only 6..14 is accepted; anything else, e.g. 15, stores 10, while the initial
                // value is 12.
                if(value > 14 || value < 6)
                {
                    value = 10;
                }
                SetField(ref BrightnessProperty, value);
            }
        }

        //Sharpness
        private ushort SharpnessProperty = 58;
        public ushort Sharpness
        {
            get
            {
                return SharpnessProperty;
            }
            set
            {
                // Values outside 1..100, including 0, become 30; the initial value is 58.
                if(value < 1 || value > 100)
                {
                    value = 30;
                }
                SetField(ref SharpnessProperty, value);
            }
        }

        //AE Map
        //Offset 135
        private byte[] AeMap = new byte[] { 25, 25, 25, 25, 25, 25, 75, 75, 75, 25, 25, 75, 100, 75, 25, 25, 75, 75, 75, 25, 25, 25, 25, 25, 25 };

        //PTP Nodes
        //Offset 160 (3 Bytes)

        //DHCP
        private bool DhcpProperty;
        public bool Dhcp
        {
            get
            {
                return DhcpProperty;
            }
            set
            {
                SetField(ref DhcpProperty, value);
            }
        }

        //IP
        private IPAddress IpProperty = IPAddress.Parse("192.168.0.75");
        /// <summary>
        /// Unlike Netmask, a rejected address is not replaced but throws, which makes the byte
        /// parser return null.
        /// </summary>
        public IPAddress Ip
        {
            get
            {
                return this.IpProperty;
            }
            set
            {
                if (IsValidIp(value) == true)
                {
                    
                    SetField(ref IpProperty, value);
                }
                else
                {
                    throw new ArgumentException("Invalid IP address.");
                }

            }
        }

        /// <summary>
        /// Hashes a copy padded to preallocatedMemory bytes. Array.Resize rebinds only the local
        /// parameter, so the caller's array is unchanged. Longer input is cut to preallocatedMemory
        /// bytes and only that part is hashed.
        /// </summary>
        public uint CalcSdbmChecksum(byte[] input, int preallocatedMemory)
        {
            uint hash = 0;
            int oldSize = input.Length;
            Array.Resize(ref input, preallocatedMemory);
            // Only the newly added tail is filled with 0xFF; for 216 input bytes and 2048 slots,
            // bytes 216..2047 get 0xFF.
            for(int byteIdx=oldSize;byteIdx<input.Length;byteIdx++)
            {
                input[byteIdx] = 0xFF;
            }
            // Starting at index 4 leaves the first four bytes out of the hash; in ToFactoryDefault
            // output these are always the start of the "factory_defaults" header.
            for (int i = 4; i < input.Length; i++)
            {
                // equivalent to: hash = 65599*hash + input[i];
                // hash*65599 written as shifts, since 65599 = 2^16 + 2^6 - 1. The uint arithmetic
                // wraps on overflow. That is intended and must stay unchecked.
                hash = input[i] + (hash << 6) + (hash << 16) - hash;
            }
            return hash;
        }

        private string hashIspConfig(byte[] fdBytes)
        {
            // The "X" format drops leading zeros, e.g. 0x00ABCDEF yields "ABCDEF", so Hash has no
            // fixed length.
            return CalcSdbmChecksum(fdBytes, 2048).ToString("X");
        }

        private bool IsValidIp(IPAddress ip)
        {
            if (ip == null)
                return false;

            byte[] bytes = ip.GetAddressBytes();

            if (bytes[0] == 192 && bytes[1] == 168)
                return true;
            // Want to sort out some range that are not ok
            else if (bytes[0] == 127)
                return false;

            if(IPAddress.TryParse(ip.ToString(), out IPAddress _))
                return true;

            return false;
        }

        //Netmask
        private IPAddress NetmaskProperty = IPAddress.Parse("255.255.255.0");
        public IPAddress Netmask
        {
            get
            {
                return NetmaskProperty;
            }
            set
            {

                if(IsValidNetmask(value) == false)
                {
                    value = IPAddress.Parse("255.255.255.0");
                }

                SetField(ref NetmaskProperty, value);
            }
        }

        private bool IsValidNetmask(IPAddress netmask)
        {
            if (netmask == null)
                return false;

            byte[] bytes = netmask.GetAddressBytes();

            bool isValid = true;
            bool zeroFound = false;

            foreach (byte b in bytes)
            {
                if (zeroFound)
                {
                    if (b != 0)
                    {
                        isValid = false;
                        break;
                    }
                }
                else
                {
                    if (b != 255)
                    {
                        if (b == 0)
                        {
                            zeroFound = true;
                        }
                        else
                        {
                            isValid = false;
                            break;
                        }
                    }
                }
            }

            return isValid;
        }

        //Destination IP
        private IPAddress DestionationIpProperty = IPAddress.Parse("192.168.0.150");
        public IPAddress DestionationIp
        {
            get
            {
                return DestionationIpProperty;
            }
            set
            {
                // No check is made here; this address also sets the MAC written at byte 163 by
                // generateMac.
                SetField(ref DestionationIpProperty, value);
            }
        }

        //Destination Streaming Port
        private ushort StreamingPortProperty = 8884;
        public ushort StreamingPort
        {
            get
            {
                return StreamingPortProperty;
            }
            set
            {
                SetField(ref StreamingPortProperty, value);
            }
        }

        //Enable Streaming
        private bool EnableStreamProperty = true;
        public bool EnableStream
        {
            get
            {
                return this.EnableStreamProperty;
            }
            set
            {
                // Any assignment while the protocol is RTSP, true or false, moves it to RTP, and
                // RTP also clears TimeSync.
                if(this.TransportProtocol == TransportProtocolEnum.RTSP)
                {
                    this.TransportProtocol = TransportProtocolEnum.RTP;
                }
                SetField(ref EnableStreamProperty, value);
            }
        }

        //Codec
        private Codec CodecProperty;
        public Codec Codec
        {
            get
            {
                return this.CodecProperty;
            }
            set
            {
                SetField(ref CodecProperty, value);
            }
        }

        //Resolution
        private Resolution ResolutionProperty = new Resolution(maxResX, maxResY);
        /// <summary>
        /// Adjusts the passed object in place, so the caller's Resolution instance may change.
        /// </summary>
        public Resolution Resolution
        {
            get
            {
                return ResolutionProperty;
            }
            set
            {
                // Rounds down to the step, e.g. 1085 becomes 1080 and 1279 becomes 1272.
                if (value.Height % resolutionStepSize != 0)
                    value.Height = (UInt16)(value.Height - value.Height % resolutionStepSize);
                if (value.Width % resolutionStepSize != 0)
                    value.Width = (UInt16)(value.Width - value.Width % resolutionStepSize);

                // A width over 1920 is replaced by a full-frame 1920x1080 Cropping object instead
                // of being clipped.
                if (value.Width > maxResX)
                    value = new Cropping(0, 0, maxResX, maxResY);
                if (value.Height > maxResX)
                    value = new Cropping(0, 0, maxResX, maxResY);

                // The resolution can never exceed the current crop, e.g. a crop of 1280x720 turns
                // a request for 1920x1080 into 1280x720.
                if (value.Width > this.Cropping.Width)
                    value.Width = this.Cropping.Width;
                if (value.Height > this.Cropping.Height)
                    value.Height = this.Cropping.Height;

                SetField(ref ResolutionProperty, value);
            }
        }

        //CROPPING

        private Cropping CroppingProperty = new Cropping(0,0,maxResX,maxResY);
        /// <summary>
        /// Adjusts the passed object in place and can also shrink the current Resolution object.
        /// </summary>
        public Cropping Cropping
        {
            get
            {
                return CroppingProperty;
            }
            set
            {
                // Size and offsets are rounded down to multiples of 8, e.g. crop (100, 0, 1000,
                // 720) becomes (96, 0, 1000, 720), 96+1000 fits in 1920, and a 1920x1080
                // resolution shrinks to 1000x720.
                if (value.Height % resolutionStepSize != 0)
                    value.Height = (UInt16)(value.Height - value.Height % resolutionStepSize);
                if (value.Width % resolutionStepSize != 0)
                    value.Width = (UInt16)(value.Width - value.Width % resolutionStepSize);

                if (value.OffsetX % resolutionStepSize != 0)
                    value.OffsetX = (UInt16)(value.OffsetX - value.OffsetX % resolutionStepSize);
                if (value.OffsetY % resolutionStepSize != 0)
                    value.OffsetY = (UInt16)(value.OffsetY - value.OffsetY % resolutionStepSize);

                // A crop that extends past 1920x1080 is replaced by the full frame, not clipped.
                if (value.Width+value.OffsetX > maxResX)
                    value = new Cropping(0, 0, maxResX, maxResY);
                if (value.Height + value.OffsetY > maxResY)
                    value = new Cropping(0, 0, maxResX, maxResY);

                //resolution width must be max cropping width
                if (value.Width < this.Resolution.Width)
                    this.Resolution.Width = value.Width;
                // The resolution is shrunk on the current object directly, without going through
                // the Resolution setter or SetField for Resolution.
                if (value.Height < this.Resolution.Height)
                    this.Resolution.Height = value.Height;

                // The rehash triggered here serializes after the shrink above, so the new crop and
                // the reduced resolution both go into Hash.
                SetField(ref CroppingProperty, value);
            }
        }

        //Bitrate
        private ushort BitrateProperty = 20;
        /// <summary>
        /// No range check; ToFactoryDefault computes Bitrate×1000×1000 in int, which stays exact
        /// only up to a Bitrate of 2147.
        /// </summary>
        public ushort Bitrate
        {
            get
            {
                return BitrateProperty;
            }
            set
            {
                SetField(ref BitrateProperty, value);
            }
        }

        //LiveIndicator
        private LiveIndicatorPosition LiveIndicatorProperty;
        public LiveIndicatorPosition LiveIndicator
        {
            get
            {
                return LiveIndicatorProperty;
            }
            set
            {
                SetField(ref LiveIndicatorProperty, value);
            }

        }

        private bool EnableSomeIpProperty = false;
        public bool EnableSomeIp
        {
            get
            {
                return this.EnableSomeIpProperty;
            }
            set
            {
                // Only switching SOME/IP on leaves RTSP; setting false keeps the protocol.
                if(value == true && this.TransportProtocol == TransportProtocolEnum.RTSP)
                {
                    this.TransportProtocol = TransportProtocolEnum.RTP;
                }
                SetField(ref EnableSomeIpProperty, value);
            }
        }

        //SomeIpSdPort
        private ushort SomeIpSdPortProperty = 0x433F;
        /// <summary>
        /// Written big-endian at byte 189, the data port at 191.
        /// </summary>
        public ushort SomeIpSdPort
        {
            get
            {
                return SomeIpSdPortProperty;
            }
            set
            {
                SetField(ref SomeIpSdPortProperty, value);
            }
        }

        //SomeIpPort
        private ushort SomeIpPortProperty = 0x4340;
        public ushort SomeIpPort
        {
            get
            {
                return SomeIpPortProperty;
            }
            set
            {
                SetField(ref SomeIpPortProperty, value);
            }
        }

        // Mapping der zusammengesetzten Eigenschaften auf reale Byte-Offsets
        static Dictionary<string, int> propertyOffsets = new Dictionary<string, int>
        {
            { "Mirroring", 83 },
            { "Monochrome", 82 },
            { "FrameRate", 86 },
            { "ManualContrast", 160 },
            { "ManualBrightness", 161 },
            { "ManualSharpness", 162 },
            { "Brightness", 88 },
            { "Gamma", 89 },
            { "Ip", 90 },
            { "Netmask", 52 },
            { "DestionationIp", 56 },
            { "StreamingPort", 62 },
            { "EnableStream", 64 },
            { "Resolution", 70 },
            { "Cropping", 74 },
            { "Bitrate", 67 },
            { "LiveIndicator", 38 },
            { "SomeIpSdPort", 40 },
            { "SomeIpPort", 42 }
        };

        //Creates factory default with factory default properties
        public static CameraSetting FromFactoryDefault()
        {
            // Field initializers bypass the setters, so the result has a null Hash and the
            // FileName "FactoryDefaults.bin" until a property first changes.
            return new CameraSetting();
        }


        /// <summary>
        /// Fresh IPAddress, Resolution and Cropping objects are built so the copy shares none of
        /// them, which matters because the Resolution and Cropping setters change objects in place.
        /// </summary>
        public CameraSetting Clone()
        {
            // Setters run in the order written. TransportProtocol follows EnableStream and
            // EnableSomeIp, so RTSP can still switch them off. TimeSync is assigned after the
            // protocol so that gPTP or PTP force AVB last. Cropping follows Resolution, so a
            // smaller source crop shrinks the copied resolution again.
            return new CameraSetting()
            {
                Name = this.Name,

                EnableStream = this.EnableStream,

                EnableSomeIp = this.EnableSomeIp,
                TransportProtocol = this.TransportProtocol,

                FileName = this.FileName,

                Mirroring = this.Mirroring,

                MirrorHorProperty = this.MirroringHor,
                MirroringVer = this.MirroringVer,

                Monochrome = this.Monochrome,
                FrameRate = this.FrameRate,

                ManualContrast = this.ManualContrast,
                ManualBrightness = this.ManualBrightness,
                ManualSharpness = this.ManualSharpness,

                Gamma = this.Gamma,
                Brightness = this.Brightness,
                Sharpness = this.Sharpness,

                //AE Map

                Ip = new IPAddress(this.Ip.GetAddressBytes()),
                Dhcp = this.Dhcp,
                Netmask = new IPAddress(this.Netmask.GetAddressBytes()),
                DestionationIp = new IPAddress(this.DestionationIp.GetAddressBytes()),

                //Destination MAC

                StreamingPort = this.StreamingPort,

                Codec = this.Codec,
                Resolution = new Resolution(this.Resolution.Width, this.Resolution.Height),
                Cropping = new Cropping(this.Cropping.OffsetX, this.Cropping.OffsetY, this.Cropping.Width, this.Cropping.Height),

                Bitrate = this.Bitrate,

                LiveIndicator = this.LiveIndicator,

                SomeIpSdPort = this.SomeIpSdPort,
                SomeIpPort = this.SomeIpPort,

                VlanId = this.VlanId,

                TimeSync = this.TimeSync,

                AControl = this.AControl
            };

        }

        //Returns factory default bytes
        public byte[] ToFactoryDefault()
        {

            // Byte 215 is the last one written, so the block is exactly 216 bytes; unwritten gaps
            // stay zero.
            byte[] outStream = new byte[216];

            // Pre-filling the 32-byte name field with spaces pads names shorter than 32
            // characters.
            for (int i = 16; i < 48; i++)
            {
                outStream[i] = (byte) ' ';
            }

            // The 16-character header fills bytes 0..15 exactly, ending where the name starts.
            new ASCIIEncoding().GetBytes("factory_defaults").CopyTo(outStream, 0);

            // ASCIIEncoding produces at most one byte per character, so the 32-character cap in
            // the Name setter keeps this inside 16..47.
            new ASCIIEncoding().GetBytes(Name).CopyTo(outStream, 16);
            // An IPv4 address gives 4 bytes, filling 48..51; the netmask and destination follow in
            // the next two 4-byte slots.
            Ip.GetAddressBytes().CopyTo(outStream, 48);
            Netmask.GetAddressBytes().CopyTo(outStream, 52);
            DestionationIp.GetAddressBytes().CopyTo(outStream, 56);

            // Int32 literals give 4 bytes and spill into the next field, so the 16-bit fields take
            // ushort values. The zero writes below still spill, and later writes overwrite them.
            BitConverter.GetBytes((ushort)50004).Reverse().ToArray().CopyTo(outStream, 60);
            BitConverter.GetBytes(StreamingPort).Reverse().ToArray().CopyTo(outStream, 62);
            outStream[64] = Convert.ToByte(EnableStream);
            outStream[65] = Convert.ToByte(Codec);
            outStream[66] = Convert.ToByte(0);
            // Written little-endian, unlike its neighbours, e.g. Bitrate 20 gives 1250 as bytes E2
            // 04 at 67..68. An odd Bitrate loses half a unit, e.g. 3 gives 187, which reads back
            // as 2.
            BitConverter.GetBytes((short)Convert.ToUInt32((Bitrate * 1000 * 1000) / compressionStepSize)).CopyTo(outStream, 67);
            outStream[69] = Convert.ToByte(99);

            // GetBytes follows host byte order; reversing it gives big-endian output on
            // little-endian hosts, and the parser reverses the same way.
            BitConverter.GetBytes(Resolution.Width).Reverse().ToArray().CopyTo(outStream, 70);
            BitConverter.GetBytes(Resolution.Height).Reverse().ToArray().CopyTo(outStream, 72);

            BitConverter.GetBytes(Cropping.OffsetX).Reverse().ToArray().CopyTo(outStream, 74);
            BitConverter.GetBytes(Cropping.OffsetY).Reverse().ToArray().CopyTo(outStream, 76);

            BitConverter.GetBytes(Cropping.Width).Reverse().ToArray().CopyTo(outStream, 78);
            BitConverter.GetBytes(Cropping.Height).Reverse().ToArray().CopyTo(outStream, 80);

            outStream[82] = Convert.ToByte(Monochrome);
            outStream[83] = 0;
            outStream[84] = 0;

            //Mirroring
            outStream[83] = 0;
            // The Mirroring enum is not written; this byte comes only from the two flags, e.g.
            // both true gives 0b11 = 3, which reads back as Mirror.Both.
            if(MirroringHor)
            {
                outStream[83] |= 0b1;
            }
            if(MirroringVer)
            {
                outStream[83] |= 0b10;
            }

            outStream[85] = Convert.ToByte(Dhcp);
            // The register value from FpsToReg is stored big-endian at 86; the parser turns it
            // back with FpsToReg.FromReg.
            BitConverter.GetBytes(MCDx7000_FactorySettingsEditor.Converter.FpsToReg.ToReg(FrameRate)).Reverse().ToArray().CopyTo(outStream, 86);
            // The setters' clamped ranges (6..14, 2..50, 1..100) all fit in one byte, so these
            // casts do not truncate.
            outStream[88] = (byte)Brightness;
            outStream[89] = (byte)Gamma;
            outStream[90] = (byte)Sharpness;

            //Fill AE with 00s

            new ASCIIEncoding().GetBytes(fixedStringLength("200000000000", 12, ' ')).CopyTo(outStream, 99); //Public component
            // Each of these fixed texts is already 12 characters long, so fixedStringLength
            // returns it unchanged and the three fields fill 99..134.
            new ASCIIEncoding().GetBytes(fixedStringLength("200000000000", 12, ' ')).CopyTo(outStream, 111); //External component
            new ASCIIEncoding().GetBytes(fixedStringLength("200000000000", 12, ' ')).CopyTo(outStream, 123); //Double Flash
            // The 25 map bytes fill 135..159, ending just before the manual flags at 160.
            AeMap.CopyTo(outStream, 135);

            // Reads the backing field, which always holds the same value as ManualContrast.
            outStream[160] = Convert.ToByte(ManualContrastProperty);
            outStream[161] = Convert.ToByte(ManualBrightness);
            outStream[162] = Convert.ToByte(ManualSharpness);

            //PTP Nodes
            generateMac(DestionationIp).GetAddressBytes().CopyTo(outStream, 163);

            // These int writes are 4 bytes each: 169..172, then 171..174, whose last two bytes are
            // overwritten by the 1920 written at 173.
            BitConverter.GetBytes(0).Reverse().ToArray().CopyTo(outStream, 169);
            BitConverter.GetBytes(0).Reverse().ToArray().CopyTo(outStream, 171);

            // 173–176 hold 1920 and 1080 as 16-bit values, 177 and 178 zeros.
            BitConverter.GetBytes(maxResX).Reverse().ToArray().CopyTo(outStream, 173);
            BitConverter.GetBytes(maxResY).Reverse().ToArray().CopyTo(outStream, 175);
            outStream[177] = 0;
            outStream[178] = 0;

            // Zeros cover 179..188; the last write spills into 187 and 188, which the transport
            // settings below then overwrite.
            BitConverter.GetBytes(0).Reverse().ToArray().CopyTo(outStream, 179);
            BitConverter.GetBytes(0).Reverse().ToArray().CopyTo(outStream, 181);
            BitConverter.GetBytes(0).Reverse().ToArray().CopyTo(outStream, 183);
            BitConverter.GetBytes(0).Reverse().ToArray().CopyTo(outStream, 185);

            //Transport Stuff
            outStream[187] = Convert.ToByte(TransportProtocol);
            outStream[188] = Convert.ToByte(EnableSomeIp);
            BitConverter.GetBytes(SomeIpSdPort).Reverse().ToArray().CopyTo(outStream, 189);
            BitConverter.GetBytes(SomeIpPort).Reverse().ToArray().CopyTo(outStream, 191);
            outStream[193] = Convert.ToByte(LiveIndicator);

            // Padded with spaces or cut to 19 characters, so AControl fills exactly 194..212.
            new ASCIIEncoding().GetBytes(fixedStringLength(AControl, 19, ' ')).CopyTo(outStream, 194);
            // VlanId takes 213..214 big-endian, leaving 215 for TimeSync.
            BitConverter.GetBytes(VlanId).Reverse().ToArray().CopyTo(outStream, 213);
            outStream[215] = Convert.ToByte(TimeSync);

            return outStream;
        }

        private System.Net.NetworkInformation.PhysicalAddress generateMac(IPAddress destinationIp)
        {
            byte[] ip = destinationIp.GetAddressBytes();
            if((ip[0] &0xF0) == 0xE0)
            {
                //Multicast
                return new System.Net.NetworkInformation.PhysicalAddress(new byte[] { 0x01, 0x00, 0x5e, (byte)(ip[1] & 0x7f), ip[2], ip[3] });
            }
            else
            {
                //Unicast
                return new System.Net.NetworkInformation.PhysicalAddress(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
            }

           
        }

        /// <summary>
        /// Returns exactly length characters, e.g. ("AB", 4) gives "AB  " and ("ABCDE", 4) gives
        /// "ABCD"; input must not be null.
        /// </summary>
        private string fixedStringLength(string input, int length, char defaultChar = ' ')
        {
            if(input.Length > length)
            {
                return input.Substring(0, length);
            }

            int len = input.Length;
            for (int i = 0; i < (length - len); i++)
            {
                input += defaultChar;
            }
            return input;
        }

        /// <summary>
        /// Parses the layout written by ToFactoryDefault, with offsets in hex. It goes through the
        /// setters, so their clamping and protocol side effects apply. Any exception stops parsing
        /// and returns null.
        /// </summary>
        public static CameraSetting FromFactoryDefault(byte[] factoryDefaultBytes)
        {
            // The properties below are set through their setters on this new object, so each
            // reported change reserializes and rehashes the partly filled object.
            CameraSetting cameraSetting = new CameraSetting();

            try
            {
                // The trailing pad spaces are kept in Name.
                cameraSetting.Name = new ASCIIEncoding().GetString(factoryDefaultBytes.Skip(0x10).Take(32).ToArray());
                // A 127.x.x.x address makes the Ip setter throw, so such a block yields null; a
                // too-short array also ends in an exception here or below.
                cameraSetting.Ip = new IPAddress(factoryDefaultBytes.Skip(0x30).Take(4).ToArray());
                cameraSetting.Netmask = new IPAddress(factoryDefaultBytes.Skip(0x34).Take(4).ToArray());
                cameraSetting.DestionationIp = new IPAddress(factoryDefaultBytes.Skip(0x38).Take(4).ToArray());
                // Assigned to the field, skipping the setter and SetField; later reported changes
                // include this port in the recomputed Hash.
                cameraSetting.StreamingPortProperty = BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x3E).Take(2).Reverse().ToArray(), 0);
                cameraSetting.EnableStream = Convert.ToBoolean(factoryDefaultBytes[0x40]);
                cameraSetting.Codec = (Codec)factoryDefaultBytes[0x41];
                // Read little-endian to match the writer, e.g. bytes E2 04 give 1250, and 1250 ×
                // 16000 / 1,000,000 = 20.
                UInt16 rawBitrate = BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x43).Take(2).ToArray(), 0);
                cameraSetting.Bitrate = (UInt16)((rawBitrate * compressionStepSize) / 1000 / 1000);
                // Resolution is set first and limited by the new object's full-frame crop; the
                // Cropping assignment next may shrink it to the stored crop.
                cameraSetting.Resolution = new Resolution(BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x46).Take(2).Reverse().ToArray(), 0), BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x48).Take(2).Reverse().ToArray(), 0));
                cameraSetting.Cropping = new Cropping(
                    BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x4A).Take(2).Reverse().ToArray(), 0),
                    BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x4C).Take(2).Reverse().ToArray(), 0),
                    BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x4E).Take(2).Reverse().ToArray(), 0),
                    BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x50).Take(2).Reverse().ToArray(), 0));
                cameraSetting.Monochrome = Convert.ToBoolean(factoryDefaultBytes[0x52]);
                cameraSetting.Mirroring = (Mirror)factoryDefaultBytes[0x53];
                // The flags come from bits 0 and 1 of the same byte that is also cast to Mirror
                // above.
                cameraSetting.MirroringHor = (factoryDefaultBytes[0x53] & 0b1) != 0;
                cameraSetting.MirroringVer = (factoryDefaultBytes[0x53] & 0b10) != 0;
                cameraSetting.Dhcp = Convert.ToBoolean(factoryDefaultBytes[0x55]);
                // The setter replaces any result outside 1..30 with 30.
                cameraSetting.FrameRate = MCDx7000_FactorySettingsEditor.Converter.FpsToReg.FromReg(BitConverter.ToUInt16(factoryDefaultBytes.Skip(0x56).Take(2).Reverse().ToArray(), 0));
                cameraSetting.Brightness = factoryDefaultBytes[0x58];
                cameraSetting.Gamma = factoryDefaultBytes[0x59];
                cameraSetting.Sharpness = factoryDefaultBytes[0x5A];
                byte[] ae = factoryDefaultBytes.Skip(0x5B).Take(8).ToArray();
                String publicComponent = new ASCIIEncoding().GetString(factoryDefaultBytes.Skip(0x63).Take(12).ToArray());
                String externalComponent = new ASCIIEncoding().GetString(factoryDefaultBytes.Skip(0x6F).Take(12).ToArray());
                String doubleFlashComponent = new ASCIIEncoding().GetString(factoryDefaultBytes.Skip(0x7B).Take(12).ToArray());
                byte[] aeMap = factoryDefaultBytes.Skip(0x87).Take(25).ToArray();

                cameraSetting.ManualContrast = Convert.ToBoolean(factoryDefaultBytes[0xA0]);
                cameraSetting.ManualBrightness = Convert.ToBoolean(factoryDefaultBytes[0xA1]);
                cameraSetting.ManualSharpness = Convert.ToBoolean(factoryDefaultBytes[0xA2]);

                byte[] nodes = factoryDefaultBytes.Skip(0xA3).Take(6).ToArray();
                ushort[] optimizedDestinations =
                {
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xA9).Take(2).Reverse().ToArray(), 0),
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xAB).Take(2).Reverse().ToArray(), 0),
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xAD).Take(2).Reverse().ToArray(), 0),
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xAF).Take(2).Reverse().ToArray(), 0)
                };
                byte[] UnalignedAeBoundaries = { factoryDefaultBytes[0xB1], factoryDefaultBytes[0xB2] };
                ushort[] AeWindowUpLefts =
                {
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xB3).Take(2).Reverse().ToArray(), 0),
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xB5).Take(2).Reverse().ToArray(), 0)
                };
                ushort[] AeWindowDownRights =
                {
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xB7).Take(2).Reverse().ToArray(), 0),
                BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xB9).Take(2).Reverse().ToArray(), 0)
                };

                // The stored protocol can change later in this method: RTSP plus a set SOME/IP
                // byte becomes RTP once EnableSomeIp is assigned, and a TimeSync byte other than
                // None turns it into AVB.
                cameraSetting.TransportProtocol = (TransportProtocolEnum)factoryDefaultBytes[0xBB];
                cameraSetting.EnableSomeIp = Convert.ToBoolean(factoryDefaultBytes[0xBC]);
                cameraSetting.SomeIpSdPort = BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xBD).Take(2).Reverse().ToArray(), 0);
                cameraSetting.SomeIpPort = BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xBF).Take(2).Reverse().ToArray(), 0);
                cameraSetting.LiveIndicator = (LiveIndicatorPosition)factoryDefaultBytes[0xC1];
                // Like Name, trailing pad spaces stay in AControl.
                cameraSetting.AControl = new ASCIIEncoding().GetString(factoryDefaultBytes.Skip(0xC2).Take(0x13).ToArray());
                cameraSetting.VlanId = BitConverter.ToUInt16(factoryDefaultBytes.Skip(0xD5).Take(2).Reverse().ToArray(), 0);
                // Assigned last, so a non-None value forces AVB whatever byte 0xBB held.
                cameraSetting.TimeSync = (TimeSyncEnum)factoryDefaultBytes[0xD7];

                return cameraSetting;
            }
            catch(Exception)
            {

            }

            // Reached only through the catch block above.
            return null;
        }
    }

    /// <summary>
    /// Stored as one byte at offset 65.
    /// </summary>
    public enum Codec
    {
        MJPEG = 0,
        H264 = 1
    }

    /// <summary>
    /// The values match the mirroring bit pair in byte 83: bit 0 horizontal, bit 1 vertical.
    /// </summary>
    public enum Mirror
    {
        NoMirror = 0,
        Horizontal = 1,
        Vertrical = 2,
        Both = 3
    }

    /// <summary>
    /// No explicit values, so None = 0, gPTP = 1 and PTP = 2 as written to byte 215.
    /// </summary>
    public enum TimeSyncEnum
    {
        None,
        gPTP,
        PTP
    }

    /// <summary>
    /// RTP = 0 is the default, so a new instance starts with RTP; the value is stored at byte 187.
    /// </summary>
    public enum TransportProtocolEnum
    {
        RTP,
        RTSP,
        AVB
    }

    /// <summary>
    /// Stored as one byte at offset 193.
    /// </summary>
    public enum LiveIndicatorPosition
    {
        Off = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomRight = 4
    }
}
