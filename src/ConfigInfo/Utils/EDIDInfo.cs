using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace ConfigInfo.Utils
{
    /// <summary>
    /// Wraps one raw EDID block read from the registry. Properties read fixed byte offsets up to
    /// 22, and ModelName the descriptors up to byte 125, so the array must hold the whole 128-byte
    /// block or the getters throw.
    /// </summary>
    public class EDIDInfo
    {
        private string _HardwareID;
        private byte[] _EDIDData;

        /*
        0-7 - Header
        8-9 - Manufacturer ID
        10-11 - Product ID
        12 - Serial number
         */
        public EDIDInfo(byte[] edidData, string hardwareID)
        {
            _HardwareID = hardwareID;
            _EDIDData = edidData;
        }

        public int MaxHorizontalImage
        {
            // Bytes 21 and 22 hold the maximum image width and height in centimetres. Either may
            // be 0.
            get { return _EDIDData[21]; }
        }

        public int MaxVerticalImage
        {
            get { return _EDIDData[22]; }
        }

        public string Version
        {
            // Bytes 18 and 19 are the major and minor version, so 1 and 3 give "1.3".
            get { return string.Format("{0}.{1}", _EDIDData[18], _EDIDData[19]); }
        }

        public string ManufacturerID
        {
            get
            {
                // Byte 8 is the high byte, so the ID is read big-endian regardless of machine byte
                // order.
                ushort manufacturerIDCode = _EDIDData[8];
                manufacturerIDCode <<= 8;
                manufacturerIDCode += _EDIDData[9];

                string ret = "";

                // Three 5-bit fields where 1 maps to 'A'. Bytes 0x04,0x43 give 0x0443, whose
                // fields are 1, 2, 3, which gives "ABC".
                ret += (char)((((manufacturerIDCode & 0x7C00) >> 10) + 'A' - 1));
                ret += (char)((((manufacturerIDCode & 0x03E0) >> 5) + 'A' - 1));
                ret += (char)((((manufacturerIDCode & 0x001F)) + 'A' - 1));

                return ret;
            }
        }

        public string ProductID
        {
            // BitConverter follows machine byte order. On little-endian Windows, bytes 0x34,0x12
            // give "1234".
            get { return BitConverter.ToUInt16(_EDIDData, 10).ToString("X4"); }
        }

        public string ModelName
        {
            get
            {
                // The name sits in one of the 18-byte descriptors at bytes 54, 72, 90 and 108: a
                // display descriptor (bytes 0 to 2 zero) tagged 0xFC at byte 3 holds up to 13 ASCII
                // bytes from byte 5, ended by 0x0A and padded with spaces.
                for (int offset = 54; offset <= 108; offset += 18)
                {
                    if (_EDIDData[offset] == 0 && _EDIDData[offset + 1] == 0 && _EDIDData[offset + 2] == 0 && _EDIDData[offset + 3] == 0xFC)
                    {
                        string name = Encoding.ASCII.GetString(_EDIDData, offset + 5, 13);
                        int end = name.IndexOf('\n');
                        return (end < 0 ? name : name.Substring(0, end)).TrimEnd(' ');
                    }
                }
                return "";
            }
        }

        public string SerialNumber
        {
            get
            {
                uint sn = BitConverter.ToUInt32(_EDIDData, 12);
                // A zero serial means none is stored and gives an empty string. Other values are
                // padded to at least 8 digits, so 42 gives "00000042".
                if (sn != 0)
                    return sn.ToString("D8");
                return string.Empty;
            }
        }

        public string ManufactureDate
        {
            get
            {
                // If either the week byte or the year byte is 0, the result is empty. The year
                // byte is an offset added to 1990.
                if (_EDIDData[16] != 0 && _EDIDData[17] != 0)
                {
                    return string.Format("Week {0}, {1}", _EDIDData[16], _EDIDData[17] + 1990);
                }
                return string.Empty;
            }
        }

        public double DisplaySize
        {
            get
            {
                //Diagonal in centimetres converted to inches, rounded to 7 decimals
                double diagonalCm = Math.Sqrt(MaxHorizontalImage * MaxHorizontalImage + MaxVerticalImage * MaxVerticalImage);
                // Multiplying by 3937008 and dividing by 1e7 converts cm to inches and rounds half
                // up to 7 decimals. A 40 x 30 cm image has a 50 cm diagonal, which gives 19.68504.
                return Math.Floor(diagonalCm * 3937008.0 + .5) / 10000000.0;
            }
        }
    }

    public class Display
    {
        #region Constructor
        /// <summary>
        /// Walks the adapters in the outer loop and each adapter's monitors in the inner loop,
        /// passing the adapter name. It stops at the first monitor attached to the desktop, leaving
        /// that monitor's data in _DisplayDevice.
        /// </summary>
        public Display()
        {
            //First set up the display device structure
            _DisplayDevice.cb = Marshal.SizeOf(_DisplayDevice);

            //Retrieve information about the adapter which is attached to the desktop
            uint i = 0;
            uint j;
            bool done = false;
            while (!done && DisplayDevices.Enumerate(null, i++, ref _DisplayDevice))
            {
                // Saved first because the inner Enumerate calls overwrite _DisplayDevice,
                // including DeviceName.
                string DevName = _DisplayDevice.DeviceName;
                _AdapterName = DevName;
                j = 0;
                while (!done && DisplayDevices.Enumerate(DevName, j++, ref _DisplayDevice))
                {
                    if ((_DisplayDevice.StateFlags & DisplayDevices.StateFlags.AttachedToDesktop) > 0)
                        done = true;
                }
            }

            //If we didn't find something just clear it out
            if (!done)
                _DisplayDevice.DeviceID = null;

            // The first pass keeps only monitors whose registry ID matches the found device. If
            // none match, the second pass takes any monitor key that has a Control subkey.
            if (GetEDIDInfo(true) == 0)
                GetEDIDInfo(false);
        }
        #endregion

        #region public methods
        public string AdapterName
        {
            get { return _AdapterName; }
        }
        string _AdapterName;

        public DisplayDevices.DISPLAY_DEVICE _DisplayDevice = new DisplayDevices.DISPLAY_DEVICE();

        #endregion

        #region Protected methods
        private bool HasControlKey(Microsoft.Win32.RegistryKey displayPNPKey)
        {
            foreach (string keyName in displayPNPKey.GetSubKeyNames())
            {
                if (string.Compare(keyName, "Control", true) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first HardwareID entry, or "" when the value is missing, of another kind, or
        /// unreadable. Callers treat "" as no ID.
        /// </summary>
        private string HardwareID(Microsoft.Win32.RegistryKey displayPNPKey)
        {
            string anID = "";
            try
            {
                object regVal = displayPNPKey.GetValue("HardwareID");
                if (regVal != null)
                {
                    switch (displayPNPKey.GetValueKind("HardwareID"))
                    {
                        case (Microsoft.Win32.RegistryValueKind.String):
                        case (Microsoft.Win32.RegistryValueKind.ExpandString):
                            anID = regVal.ToString();
                            break;
                        case (Microsoft.Win32.RegistryValueKind.MultiString):
                            anID = ((string[])regVal)[0];
                            break;
                    }
                }
            }
            catch
            {
            }
            return anID;
        }
        
        /// <summary>
        /// Compares "HardwareID\Driver" from the registry, ignoring case, with the DeviceID from
        /// display enumeration. A missing Driver value reads as empty, so that key does not match.
        /// </summary>
        private bool HasMatchingDeviceID(Microsoft.Win32.RegistryKey regKey)
        {
            if (string.IsNullOrEmpty(_DisplayDevice.DeviceID))
                return false;

            StringBuilder devID = new StringBuilder(HardwareID(regKey));
            if (devID.Length == 0)
                return false;
            devID.Append("\\" + regKey.GetValue("Driver", "").ToString());
            return string.Compare(_DisplayDevice.DeviceID, devID.ToString(), true) == 0;
        }

        //Here we're going to retrieve the monitors back into the _Monitors collection
        //because we may retrieve it twice, once with the check for matching display ID (the monitors really on the proper adapter)
        //and once without that check.
        private int GetEDIDInfo(bool useDisplayDeviceInfo)
        {
            Microsoft.Win32.RegistryKey displayRegSection = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\DISPLAY");
            // Recreated on each call, so Data reflects only the last pass.
            _Monitors = new List<EDIDInfo>();
            try
            {
                // If the DISPLAY key is absent, displayRegSection is null. The outer catch then
                // leaves the list empty and the method returns 0.
                foreach (string regDisplayKeyName in displayRegSection.GetSubKeyNames())
                {
                    if (string.Compare(regDisplayKeyName, "Default_Monitor", true) == 0)
                        continue;

                    Microsoft.Win32.RegistryKey regDisplayKey = displayRegSection.OpenSubKey(regDisplayKeyName);
                    foreach (string regDisplayPNPKeyName in regDisplayKey.GetSubKeyNames())
                    {
                        Microsoft.Win32.RegistryKey regDisplayPNPKey = regDisplayKey.OpenSubKey(regDisplayPNPKeyName);
                        string hwid = HardwareID(regDisplayPNPKey);

                        // Only hardware IDs starting with "Monitor\" in any case are considered.
                        if(hwid.StartsWith(@"Monitor\", true, null))
                        {
                            if((useDisplayDeviceInfo && HasMatchingDeviceID(regDisplayPNPKey)) 
                                || 
                                (!useDisplayDeviceInfo && HasControlKey(regDisplayPNPKey)))
                            {
                                // A key without Device Parameters, or with a non-binary EDID
                                // value, is skipped and the scan continues.
                                try
                                {
                                    //Now collect the information 
                                    Microsoft.Win32.RegistryKey deviceParams = regDisplayPNPKey.OpenSubKey("Device Parameters");

                                    byte[] edidData = (byte[])deviceParams.GetValue("EDID");
                                    if (edidData != null)
                                        _Monitors.Add(new EDIDInfo(edidData, hwid));

                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // The count lets the constructor decide whether to run the fallback pass.
            return _Monitors.Count;
        }
        #endregion

        #region Properties

        public EDIDInfo[] Data
        {
            // Returns a new array, so callers cannot alter _Monitors through it.
            get { return _Monitors.ToArray(); }
        }
        protected List<EDIDInfo> _Monitors;

        /// <summary>
        /// This class is used to read the settings of display devices in Windows.
        /// </summary>
        public class DisplaySettings
        {
            #region Screen Orientation enumeration

            public enum ScreenOrientation
            {
                Angle0 = 0,
                Angle90 = 1,
                Angle180 = 2,
                Angle270 = 3
            }

            #endregion

            #region DEVMODE structure

            /// <summary>
            /// Field order and sizes must follow the native ANSI DEVMODE layout. Reordering or
            /// resizing fields shifts every later value read by the marshaller.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct DEVMODE
            {
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                string dmDeviceName;

                public ushort dmSpecVersion;
                ushort dmDriverVersion;
                public ushort dmSize;
                ushort dmDriverExtra;
                uint dmFields;
                int dmPositionX;
                int dmPositionY;
                public ScreenOrientation dmDisplayOrientation;
                public uint dmDisplayFixedOutput;
                ushort dmColor;
                ushort dmDuplex;
                ushort dmYResolution;
                ushort dmTTOption;
                ushort dmCollate;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                string dmFormName;

                ushort dmLogPixels;
                public int dmBitsPerPel;
                public int dmPelsWidth;
                public int dmPelsHeight;
                uint dmDisplayFlags;
                public int dmDisplayFrequency;
                uint dmICMMethod;
                uint dmICMIntent;
                uint dmMediaType;
                uint dmDitherType;
                uint dmReserved1;
                uint dmReserved2;
                uint dmPanningWidth;
                uint dmPanningHeight;
            }

            #endregion


            DEVMODE _devMode;
            bool _valid = false;

            public const int ENUM_CURRENT_SETTINGS = -1;
            public const int ENUM_REGISTRY_SETTINGS = -2;

            [DllImport("user32")]
            static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

            public DisplaySettings(int ModeNum)
            {
                // With a null device name, the call reads the display device the calling thread
                // runs on. If it fails, _valid stays false and the fields stay zero, so the
                // properties return 0.
                _devMode.dmSize = (ushort)Marshal.SizeOf(typeof(DEVMODE));
                _valid = EnumDisplaySettings(null, ModeNum, ref _devMode);
            }

            public int BitsPerPixel
            {
                get { return _devMode.dmBitsPerPel; }
            }

            public int Width
            {
                get { return _devMode.dmPelsWidth; }
            }

            public int Height
            {
                get { return _devMode.dmPelsHeight; }
            }

            public int Frequency
            {
                get { return _devMode.dmDisplayFrequency; }
            }

            public override string ToString()
            {
                return string.Format("{0} x {1} ({2} Bit, {3} Hz) {4} degrees", Width, Height, BitsPerPixel, Frequency, Orientation);
            }

            public int Orientation
            {
                get
                {
                    // Any value outside the four enum members is reported as 0 degrees.
                    switch (_devMode.dmDisplayOrientation)
                    {
                        case (ScreenOrientation.Angle0):
                            return 0;
                        case (ScreenOrientation.Angle90):
                            return 90;
                        case (ScreenOrientation.Angle180):
                            return 180;
                        case (ScreenOrientation.Angle270):
                            return 270;
                    }
                    return 0;
                }
            }
        }

        //Here's the display device stuff
        public class DisplayDevices
        {
            #region Flags
            [Flags()]
            public enum StateFlags : uint
            {
                AttachedToDesktop = 0x1,
                MultiDriver = 0x2,
                PrimaryDevice = 0x4,
                MirroringDriver = 0x8,
                VGACompatible = 0x10,
                Removable = 0x20,
                ModesPruned = 0x8000000,
                Remote = 0x4000000,
                Disconnect = 0x2000000
            }
            #endregion

            #region Structure

            /// <summary>
            /// Layout must match the native ANSI DISPLAY_DEVICE. SizeConst gives the fixed
            /// character buffer lengths.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct DISPLAY_DEVICE
            {
                /// <summary>
                /// Size of the structure, in bytes. The caller must set this member to the size of the DISPLAY_DEVICE structure before calling the EnumDisplayDevices function. The function fails if this member is not set correctly.
                /// </summary>
                [MarshalAs(UnmanagedType.U4)]
                public int cb;
                /// <summary>
                /// An array of characters identifying the device name. This is either the adapter device or the monitor device.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                public string DeviceName;
                /// <summary>
                /// An array of characters containing the device context string. This is either a description of the display adapter or of the display monitor.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string DeviceString;
                /// <summary>
                /// Device state flags. 
                /// </summary>
                [MarshalAs(UnmanagedType.U4)]
                public StateFlags StateFlags;
                /// <summary>
                /// An array of characters containing the device identifier. This is an identifier that identifies the Plug & Play device attached to the monitor connector.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string DeviceID;
                /// <summary>
                /// An array of characters containing the registry key path used to store device state information. 
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string DeviceKey;
            }
            #endregion

            [DllImport("user32.dll")]
            private static extern bool EnumDisplayDevices(
                string lpDevice,
                uint iDevNum,
                ref DISPLAY_DEVICE lpDisplayDevice,
                uint dwFlags);

            public static bool Enumerate(string Device, uint DevNum, ref DISPLAY_DEVICE DisplayDevice)
            {
                // The flags argument is always 0 here.
                return EnumDisplayDevices(Device, DevNum, ref DisplayDevice, 0);
            }
        }  
        #endregion
    }
}
