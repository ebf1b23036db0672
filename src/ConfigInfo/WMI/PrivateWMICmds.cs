/*
 * Reads platform details through PrivateWMI.ExecuteMethod with the Read command and a
 * ReadWriteType request code, sizing the input and output buffers from PrivateWMI.PvtReadTypes for
 * that code. A call counts as successful only when it returns 0 and the shared OutSig is "PASS".
 * The static methods turn output bytes into display strings for display devices and the warranty
 * start date, and IsBIOS2009 caches one feature bit. WirelessDevice fills one static table for all
 * four device types on its first construction, trying the status request first and then the
 * per-device list request. Later instances read that table by their own type.
 */
using System;
using System.Management;
using System.Collections.Specialized;



namespace ConfigInfo.WMI
{
    /// <summary>
    /// 
    /// Provides a number of functions to obtain
    /// platform information using private WMI commands.
    /// 
    /// </summary>
    public class PrivateWMICmds
    {
        /// <summary>
        /// Requests to WMI to be enumerated
        /// </summary>
        private enum ReadWriteType : uint
        {
            /// <summary>
            /// Only the first member has an explicit value and each later one is one higher, so
            /// inserting or reordering a member changes the request code sent for every member
            /// after it.
            /// </summary>
            DisplayDevices_01 = 0x01,
            HDD_TripPoints_02,
            ALSState_03,
            DockState_04,
            WirelessStatus_05,                  // 0x05
            BrightnessControl_06,
            BatteryInfo_07,
            KBC_BezelHotkeyTable_08,            // 0x08
            KBC_HotkeyScancode_09,              // 0x09
            KBC_HotkeyFunction_0A,              // 0x0A
            KBC_MCERemoteControl_0B,            // 0x0B
            KBC_BezelLastButton_0C,             // 0x0C
            FeaturesReporting_0D,               // 0x0D
            WirelessIDs_0E,                     // 0x0E
            SmartAdapterStatus_0F,              // 0x0F
            WarrantyStartDate_10,               // 0x10
            VProStatus_11,                      // 0x11
            BlurayStatus_12,                    // 0x12
            BeanbagStatus_13,                   // 0x13
            WWAN_ProtectionState_14,            // 0x14
            ImageUnbundlingFlag_15,             // 0x15
            LV3CellBatteryState_16,             // 0x16
            VideoLEDState_17,                   // 0x17
            DebugTabConfig_18,                  // 0x18
            WWANTempMonitor_19,                 // 0x19
            MediaSmartAction_1A,                // 0x1A
            WirelessDeviceInfo_1B,              // 0x1B
            PMC_Calibration_1C,                 // 0x1C
            SystemDiagLaunch_1D,                // 0x1D
            BIOSUpdateStatus_1E,                // 0x1E
            BatteryChargeControl_1F,            // 0x1F
            PanelBrightnessTables_20,           // 0x20
            CurrentPanelBrightness_21,          // 0x21
            QL_QW_F2_Policy_22,                 // 0x22
            Preinstall_Process_23,              // 0x23
            ODDPowerStatus_24,                  // 0x24
        }

        /// <summary>
        /// Types of wireless devices.
        /// </summary>
        public enum WirelessType : byte
        {
            /// <summary>
            /// These values are used directly as indexes into the four-entry status table of
            /// WirelessDevice, so they must stay within 0 to 3.
            /// </summary>
            WLAN = 0,
            Bluetooth = 1,
            WWAN = 2,
            GPS = 3,
        }

        /// <summary>
        /// Display device string,
        /// </summary>
        public static bool GetDisplayDevices(out string strState, out string strVersion, out string strProduct, out string strButtons)
        {
            byte[] inParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.DisplayDevices_01].insize];
            byte[] outParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.DisplayDevices_01].outsize];
            // The output array is passed by ref and its bytes are decoded below. OutSig is a
            // static shared by every call in this class, so it is read right after this call.
            uint nError = PrivateWMI.ExecuteMethod((uint)PrivateWMI.Cmd.Read, (uint)ReadWriteType.DisplayDevices_01, inParams, ref outParams, out OutSig);
            if (nError == 0 && string.Compare(OutSig, "PASS") == 0)
            {
                strState = "";
                // Bits 0 to 5 of byte 0 each add one name followed by a space. For example, 0x11
                // gives "LCD HDMI " before trimming.
                if ((outParams[0] & 0x1) == 0x1)		// controllable display
                {
                    strState += "LCD ";
                }
                if ((outParams[0] & 0x2) == 0x2)		// controllable display
                {
                    strState += "CRT ";
                }
                if ((outParams[0] & 0x4) == 0x4)		// controllable display
                {
                    strState += "TV ";
                }
                if ((outParams[0] & 0x8) == 0x8)		// controllable display
                {
                    strState += "DVI ";
                }
                if ((outParams[0] & 0x10) == 0x10)		// controllable display
                {
                    strState += "HDMI ";
                }
                if ((outParams[0] & 0x20) == 0x20)		// controllable display
                {
                    strState += "Other ";
                }
                // Trimming removes the trailing space left by the last name added. If no bits were
                // set, the empty result becomes "None".
                strState = strState.Trim();
                strState = strState.Length == 0 ? "None" : strState;
                // outParams[1] = number of buttons HW/SW supports. 0 = cannot determine.
                // BIOS 2009 uses 1, BIOS 2010 uses 7.
                strVersion = outParams[1].ToString();
                // Bit 0 of byte 2 selects the product text.
                strProduct = ((outParams[2] & 0x1) == 0x1) ? "Commercial" : "Consumer";
                // Bit 1 of byte 2 selects the button text: set gives "Supported", clear gives "Not
                // Supported".
                strButtons = (((outParams[2] & 0x2) == 0x2) ? "" : "Not ") + "Supported";
                return true;
            }
            // On failure every out string is empty and false is returned, so callers should check
            // the result before showing the strings.
            strState = strVersion = strProduct = strButtons = "";
            return false;
        }

        /// <summary>
        /// Gets the warranty start date stored in the system.
        /// 
        /// Thus, the date may not be the same as the exact purchase date.
        /// </summary>
        public static bool GetWarrantyDate(out string WarrantyDate)
        {
            // j counts the leading zero bytes among the first eight output bytes.
            int j = 0;

            byte[] inParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.WarrantyStartDate_10].insize];
            byte[] outParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.WarrantyStartDate_10].outsize];
            WarrantyDate = "";
            uint nError = PrivateWMI.ExecuteMethod((uint)PrivateWMI.Cmd.Read, (uint)ReadWriteType.WarrantyStartDate_10, inParams, ref outParams, out OutSig);
            if (nError == 0 && string.Compare(OutSig, "PASS") == 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (outParams[i] != 0)
                        break;
                    j++;
                }
                // Six or more leading zero bytes mean no date was stored. This case still returns
                // true, with the text "Not Set".
                if (j >= 6)
                {
                    WarrantyDate = "Not Set";
                    return true;
                }

                // Leading ASCII digit bytes are collected until the first non-digit byte or the
                // eighth byte.
                for (int i = 0; i < 8; i++)
                {
                    if (!char.IsDigit((char)outParams[i]))
                        break;
                    WarrantyDate += (char)outParams[i];
                }

                // Only six or eight digits are formatted. Any other count falls through to
                // "Invalid" and returns false.
                if (WarrantyDate.Length == 6 || WarrantyDate.Length == 8)
                {
                    int n = WarrantyDate.Length;
                    // The last four digits are the month and day, and the digits before them are
                    // the year, shown as month/day/year. For example, "123456" gives n=6, year 12,
                    // month 34 and day 56, which is formatted as "34/56/12". No range check is
                    // made on any part.
                    WarrantyDate = string.Format("{1:D2}/{2:D2}/{0:D2}", int.Parse(WarrantyDate.Substring(0, n - 4)),
                                    int.Parse(WarrantyDate.Substring(n - 4, 2)),
                                    int.Parse(WarrantyDate.Substring(n - 2, 2)));
                    return true;
                }

                // Reached when the read succeeded but the digits were not six or eight long.
                WarrantyDate = "Invalid";
            }
            else
            {
                // Reached when the read itself failed. Like "Invalid", this returns false.
                WarrantyDate = "Not available";
            }
            return false;
        }

        /// <summary>
        /// Although this is an instance property, it caches its result in the static _bios2009, so
        /// the first read decides the value for all instances.
        /// </summary>
        public bool IsBIOS2009
        {
            get
            {
                // The feature request is sent only once. After that the cached value is returned.
                if (!_bios2009.HasValue)
                {
                    byte[] inParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.FeaturesReporting_0D].insize];
                    byte[] outParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.FeaturesReporting_0D].outsize];
                    uint nError = PrivateWMI.ExecuteMethod((uint)PrivateWMI.Cmd.Read, (uint)ReadWriteType.FeaturesReporting_0D, inParams, ref outParams, out OutSig);
                    if (nError == 0 && string.Compare(OutSig, "PASS") == 0)
                    {
                        // The result is taken from the BIOS2009Flag bit (0x10) of output byte 0.
                        _bios2009 = (outParams[0] & BIOS2009Flag) != 0;
                    }
                    else
                    {
                        // A failed read is cached as false and is never retried.
                        _bios2009 = false;
                    }
                }
                return _bios2009.Value;
            }
        }

        /// <summary>
        /// This field is written by each ExecuteMethod call and read by the success check that
        /// follows it, so the check must stay right after its call.
        /// </summary>
        private static string OutSig = null;
        private const uint BIOS2009Flag = 0x10;
        /// <summary>
        /// Byte offset of the device count in the WirelessDeviceInfo_1B output.
        /// </summary>
        private const int WirelessDeviceCountByte = 7;
        /// <summary>
        /// Byte offset of the first device record. Records follow every WirelessDeviceStructSize
        /// bytes.
        /// </summary>
        private const int WirelessDeviceListByte = 16;
        private const int WirelessDeviceStructSize = 16;
        private const int DeviceTypeByte = 0;
        /// <summary>
        /// Offset within a device record of the 32-bit status value. The device type is the
        /// record's first byte.
        /// </summary>
        private const int WirelessDeviceStatusByte = 11;
        /// <summary>
        /// The value is null until IsBIOS2009 first runs.
        /// </summary>
        private static Nullable<bool> _bios2009;

        #region Wireless Device Support

        //BVec_WlanPresent. Note this and the next need to be coordinated with WMI Get function to compare the bits
        private static int WLANPresent = BitVector32.CreateMask();

        //BVec_BluetoothPresent
        private static int BluetoothPresent = BitVector32.CreateMask(WLANPresent);

        //BVec_Wwan
        private static int WWANPresent = BitVector32.CreateMask(BluetoothPresent);

        //BVec_LAN_AutoDisableSupported
        private static int WLANAutoDisableSupported = BitVector32.CreateMask(WWANPresent);

        //BVac_LAN_AutoDisable
        private static int WLANAutoDisableState = BitVector32.CreateMask(WLANAutoDisableSupported);

        //BVec_SeperateDeviceControl
        private static int SeparateDeviceControl = BitVector32.CreateMask(WLANAutoDisableState);

        //BVac_WWAN
        private static int WWANSupported = BitVector32.CreateMask(SeparateDeviceControl);

        //BVec_GPDStateSupported
        private static int GPSSupported = BitVector32.CreateMask(WWANSupported);

        //WLANStatus
        private static int WLANState = BitVector32.CreateMask(GPSSupported);

        //BVec_WlanStatus
        private static int WLANStateWMI = BitVector32.CreateMask(WLANState);
        /// <summary>
        /// Static field initializers run in declaration order, and each CreateMask call returns the
        /// previous mask shifted left by one. WLANPresent is 0x1, and each following mask doubles
        /// through WLANStateWMI at 0x200, so this mask is 0x400. Moving a declaration changes every
        /// mask after it.
        /// </summary>
        private static int WLANF10Setting = BitVector32.CreateMask(WLANStateWMI);
        private static int WLANStateButton = BitVector32.CreateMask(WLANF10Setting);

        //BVec_LinkStatus
        private static int WLANELinkStatus = BitVector32.CreateMask(WLANStateButton);
        private static int WLANPowerDownSupported = BitVector32.CreateMask(WLANELinkStatus);
        private static int WLANReserved6 = BitVector32.CreateMask(WLANPowerDownSupported);
        private static int WLANReserved7 = BitVector32.CreateMask(WLANReserved6);

        //BT Status
        private static int BTState = BitVector32.CreateMask(WLANReserved7);
        /// <summary>
        /// Continuing the chain, BTState is 0x10000, so this mask is 0x20000 and BTStateButton is
        /// 0x80000.
        /// </summary>
        private static int BTStateWMI = BitVector32.CreateMask(BTState);
        private static int BTF10Setting = BitVector32.CreateMask(BTStateWMI);
        private static int BTStateButton = BitVector32.CreateMask(BTF10Setting);
        private static int BTReserved4 = BitVector32.CreateMask(BTStateButton);
        private static int BTReserved5 = BitVector32.CreateMask(BTReserved4);
        private static int BTReserved6 = BitVector32.CreateMask(BTReserved5);
        private static int BTReserved7 = BitVector32.CreateMask(BTReserved6);

        //WWAN Status
        private static int WWANState = BitVector32.CreateMask(BTReserved7);
        /// <summary>
        /// WWANState is 0x1000000, so this mask is 0x2000000 and WWANDisabledBySIM is 0x10000000.
        /// </summary>
        private static int WWANStateWMI = BitVector32.CreateMask(WWANState);
        private static int WWANF10Setting = BitVector32.CreateMask(WWANStateWMI);
        private static int WWANStateButton = BitVector32.CreateMask(WWANF10Setting);
        private static int WWANDisabledBySIM = BitVector32.CreateMask(WWANStateButton);

        //Device State
        private static int DeviceState = BitVector32.CreateMask();
        /// <summary>
        /// This chain starts again at DeviceState = 0x1, because it decodes the per-device status
        /// word and not the combined word. This mask is 0x2, F10 is 0x4 and Button is 0x8.
        /// </summary>
        private static int DeviceStateWMI = BitVector32.CreateMask(DeviceState);
        private static int DeviceF10Setting = BitVector32.CreateMask(DeviceStateWMI);
        private static int DeviceStateButton = BitVector32.CreateMask(DeviceF10Setting);
        private static int DeviceReserved4 = BitVector32.CreateMask(DeviceStateButton);
        private static int DeviceReserved5 = BitVector32.CreateMask(DeviceReserved4);
        private static int DeviceReserved6 = BitVector32.CreateMask(DeviceReserved5);
        private static int DeviceDisabledByOther = BitVector32.CreateMask(DeviceReserved6);
        private static int DeviceSpecificDisabled = BitVector32.CreateMask(DeviceDisabledByOther);

        /// <summary>
        /// Internal mechanism to hold state of the wireless device.
        /// </summary>
        public class WirelessDevice
        {
            /// <summary>
            /// Whether the device is available/present.
            /// </summary>
            public bool Present { get { return _status[(int)_deviceType].Present; } }
            /// <summary>
            /// Whether the device is enabled or disabled.
            /// </summary>
            public bool Enabled { get { return _status[(int)_deviceType].Enabled; } }
            /// <summary>
            /// Create a new instance of the wireless device.
            /// </summary>
            public WirelessDevice(WirelessType devType)
            {
                // The type is stored per instance, while the state table it indexes is shared.
                _deviceType = devType;
                // The table is loaded only by the first instance. Later instances reuse it even if
                // the hardware state has since changed.
                if (_status == null)
                {
                    WirelessState();
                }
            }
            /// <summary>
            /// Reads the status of the wireless device based upon which BIOS version
            /// is available.
            /// </summary>
            private void WirelessState()
            {
                // The table is assigned before either read. If both reads fail, or the count check
                // throws, it stays all false and is never reloaded.
                _status = new wdStatus[4];
                byte[] inParams;
                byte[] outParams;

                uint nError = 0;

                /*
                 * Try wireless device status for BIOS 2009
                 */
                inParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.WirelessStatus_05].insize];
                outParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.WirelessStatus_05].outsize];
                // The output bytes 0 to 3 are treated as one 32-bit word in the machine's byte
                // order, and the masks above are tested against it.
                nError = PrivateWMI.ExecuteMethod((uint)PrivateWMI.Cmd.Read, (uint)ReadWriteType.WirelessStatus_05, inParams, ref outParams, out OutSig);
                if (nError == 0 && string.Compare(OutSig, "PASS") == 0)
                {
                    /*
                     * BIOS2009 only has wireless devices WLAN, Bluetooth, and WWAN
                     */
                    BitVector32 tempVal = new BitVector32(BitConverter.ToInt32(outParams, 0));
                    // Slot 0 is WLAN, matching WirelessType.
                    _status[0].Present = tempVal[WLANPresent];
                    _status[0].Enabled = tempVal[WLANState];
                    _status[0].WMIEnabled = tempVal[WLANStateWMI];
                    _status[0].F10Enabled = tempVal[WLANF10Setting];
                    _status[0].ButtonEnabled = tempVal[WLANStateButton];

                    // Slot 1 is Bluetooth, decoded from the BT bits of the same word.
                    _status[1].Present = tempVal[BluetoothPresent];
                    _status[1].Enabled = tempVal[BTState];
                    _status[1].WMIEnabled = tempVal[BTStateWMI];
                    _status[1].F10Enabled = tempVal[BTF10Setting];
                    _status[1].ButtonEnabled = tempVal[BTStateButton];

                    // Slot 2 is WWAN. This request fills no GPS data, so slot 3 keeps its default
                    // values.
                    _status[2].Present = tempVal[WWANPresent];
                    _status[2].Enabled = tempVal[WWANState];
                    _status[2].WMIEnabled = tempVal[WWANStateWMI];
                    _status[2].F10Enabled = tempVal[WWANF10Setting];
                    _status[2].ButtonEnabled = tempVal[WWANStateButton];
                    // Returning here skips the device-list request once the status request has
                    // succeeded.
                    return;
                }
                /*
                 * Try wireless device status for BIOS 2010
                 */
                inParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.WirelessDeviceInfo_1B].insize];
                outParams = new byte[PrivateWMI.PvtReadTypes[(uint)ReadWriteType.WirelessDeviceInfo_1B].outsize];
                nError = PrivateWMI.ExecuteMethod((uint)PrivateWMI.Cmd.Read, (uint)ReadWriteType.WirelessDeviceInfo_1B, inParams, ref outParams, out OutSig);
                if (nError == 0 && string.Compare(OutSig, "PASS") == 0)
                {
                    BitVector32 tempVal = new BitVector32(0);

                    int nByte = WirelessDeviceListByte;

                    // More than four devices is treated as an error and throws out of the
                    // WirelessDevice constructor.
                    byte nDevCount = outParams[WirelessDeviceCountByte];
                    if( nDevCount > 4)
                        throw new Exception("Invalid wireless device count: " + nDevCount.ToString());
                    // Each record is read at offset 16 + 16*i, so with two devices the records
                    // start at bytes 16 and 32.
                    for(byte i =0; i < nDevCount; i++)
                    {
                        byte nDev = outParams[nByte];
                        // A byte is never negative, so only the upper bound matters. Records with
                        // other types are skipped, but the offset still advances past them.
                        if (nDev >= 0 && nDev <= 3)
                        {
                            // For the first record, the status word is read from bytes 27 to 30.
                            tempVal = new BitVector32(BitConverter.ToInt32(outParams, nByte + WirelessDeviceStatusByte));
                            // Only devices listed in the output are marked present. Unlisted types
                            // stay false.
                            _status[nDev].Present = true;
                            _status[nDev].Enabled = tempVal[DeviceState];
                            _status[nDev].WMIEnabled = tempVal[DeviceStateWMI];
                            _status[nDev].F10Enabled = tempVal[DeviceF10Setting];
                            _status[nDev].ButtonEnabled = tempVal[DeviceStateButton];
                        }
                        // The offset advances by one record size on every loop pass, whether or
                        // not the record was used.
                        nByte += WirelessDeviceStructSize;
                    }
                    return;
                }
            }

            private WirelessType _deviceType;
            /// <summary>
            /// The static table holds the state of every WirelessType and is shared by all
            /// instances.
            /// </summary>
            private static wdStatus[] _status;
            /// <summary>
            /// One entry per device type. Only Present and Enabled are exposed through properties.
            /// </summary>
            private struct wdStatus
            {
                public bool Present;
                public bool Enabled;
                public bool WMIEnabled;
                public bool F10Enabled;
                public bool ButtonEnabled;
            }
        }
        #endregion
    }
}
