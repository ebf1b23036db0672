/*
 * Queries the BIOS through a private WMI interface in the local root\wmi namespace and reads
 * single values from its replies. Lookup tables give each command's types a label and turn BIOS
 * return codes into messages. XmlExecuteMethod parses string arguments and lets through only a
 * fixed set of read-style commands. It then calls ExecuteMethod with an empty payload and pulls
 * one masked, right-aligned value out of one reply byte. ExecuteMethod picks one of five WMI
 * methods by the caller's output buffer size and returns the BIOS return code and reply signature,
 * plus the reply data on success.
 */
using System;
using System.Text;
using System.Management;
using System.Collections.Generic;

namespace ConfigInfo.WMI
{
    /// <summary>
    /// Has only static members, so everything is used without an instance, and no state is kept
    /// between calls beyond the readonly tables.
    /// </summary>
    public class PrivateWMI
    {
        // Private WMI interface constants
        private const string WMINameSpace = "\\\\.\\root\\wmi";
        /// <summary>
        /// Sent as the Sign property of every input data object, whatever the command; nothing in
        /// the class changes it.
        /// </summary>
        private static readonly byte[] InSignature = { (byte)'S', (byte)'E', (byte)'C', (byte)'U' };
        /// <summary>
        /// Compared with the four reply signature bytes read as one UInt32 by BitConverter, so the
        /// match depends on the machine's byte order; a match is one of the conditions for
        /// ExecuteMethod to copy the reply data.
        /// </summary>
        private const UInt32 PassSignature = 0x53534150; // 'PASS'

        // Private WMI enumerations are essentially public constants
        public enum Cmd : uint
        {
            /// <summary>
            /// Read and Write are small command numbers while the rest sit in the 0x0002xxxx range;
            /// XmlExecuteMethod switches on these values and turns Write and Flash away through its
            /// default case.
            /// </summary>
            Read = 0x00000001,
            Write = 0x00000002,
            Security = 0x00020000,
            Flash = 0x00020001,
            Computrace = 0x00020002,
            PMCManagement = 0x00020003,
            SMCManagement = 0x00020004,
        }

        /// <summary>
        /// Each command-type table below is indexed by command type, and each label begins with its
        /// own index in hex, so entry 30 of the security table is the one labelled 1E;
        /// PvtWriteTypes reuses the read labels by index and PvtCommands links each Cmd value to
        /// its table.
        /// </summary>
        public const string NoCmdType00 = "00: Not Implemented";

        #region Type enum declarations

        /// <summary>
        /// Commands/CmdTypes defined for CMD_READ
        /// </summary>
        public static readonly PvtCmdType[] PvtReadTypes = {
            new PvtCmdType(NoCmdType00, 0, 0),
            new PvtCmdType("01: Attached Display Devices", 0, 4),
            new PvtCmdType("02: HDD Temperature Trip Points", 0, 4),
            new PvtCmdType("03: Ambient Light Sensor", 0, 4),
            new PvtCmdType("04: Dock Status", 0, 4),
            new PvtCmdType("05: Wireless Status", 0, 4),
            new PvtCmdType("06: Brightness Control", 0, 0),
            new PvtCmdType("07: Battery Information", 1, 0x80),
            new PvtCmdType("08: Bezel Button/Hotkey Table", 0, 128),
            new PvtCmdType("09: KBC Hotkey Scancode", 0, 4),
            new PvtCmdType("0A: KBC Hotkey Function", 0, 4),
            new PvtCmdType("0B: MCE Remote Control", 0, 4),
            new PvtCmdType("0C: KBC Last Bezel Button", 0, 4),
            new PvtCmdType("0D: Feature Reporting", 0, 128),
            new PvtCmdType("0E: Wireless Device IDs", 0, 128),
            new PvtCmdType("0F: Smart Adapter Status", 0, 4),
            new PvtCmdType("10: Warranty Start Date", 0, 128),
            new PvtCmdType("11: VPRO Status", 0, 4),
            new PvtCmdType("12: Blu-ray Support", 0, 4),
            new PvtCmdType("13: Beanbag Status", 0, 4),
            new PvtCmdType("14: WWAN Protection Feature Status", 0, 4),
            new PvtCmdType("15: Image Unbundling Flag", 0, 4),
            new PvtCmdType("16: LV 3 Cell Battery Status", 0, 4),
            new PvtCmdType("17: LED Status for Video Playback", 0, 4),
            new PvtCmdType("18: System Configuration Information", 0, 128),
            new PvtCmdType("19: WWAN Temp. Monitoring Trip Points", 0, 4),
            new PvtCmdType("1A: XPE MediaSmart Reboot Action", 0, 4),
            new PvtCmdType("1B: Wireless Device Info", 0, 128),
            new PvtCmdType("1C: PMC Calibration Data", 0, 128),
            new PvtCmdType("1D: Diagnostic Launch", 0, 4),
            new PvtCmdType("1E: BIOS Update Status", 0, 4),
            new PvtCmdType("1F: Battery Charge Control", 0, 4),
            new PvtCmdType("20: Panel Brightness Tables", 0, 128),
            new PvtCmdType("21: Current Panel Brightness", 4, 4),
            new PvtCmdType("22: QL/QW/F2 Policy", 0, 4)
        };

        /// <summary>
        /// Commands/CmdTypes defined for CMD_WRITE
        /// </summary>
        public static readonly PvtCmdType[] PvtWriteTypes = {
            new PvtCmdType(PvtReadTypes[0].name, 0, 0),
            new PvtCmdType(PvtReadTypes[1].name, 4, 0),
            new PvtCmdType(PvtReadTypes[2].name, 4, 0),
            new PvtCmdType(PvtReadTypes[3].name, 4, 0),
            new PvtCmdType(PvtReadTypes[4].name, 0, 0),
            new PvtCmdType(PvtReadTypes[5].name, 4, 0),
            new PvtCmdType(PvtReadTypes[6].name, 4, 0),
            new PvtCmdType(PvtReadTypes[7].name, 0, 0),
            new PvtCmdType(PvtReadTypes[8].name, 0, 0),
            new PvtCmdType(PvtReadTypes[9].name, 4, 0),
            new PvtCmdType(PvtReadTypes[10].name, 4, 4),
            new PvtCmdType(PvtReadTypes[11].name, 12, 0),
            new PvtCmdType(PvtReadTypes[12].name, 0, 0),
            new PvtCmdType(PvtReadTypes[13].name, 0, 0),
            new PvtCmdType(PvtReadTypes[14].name, 0, 0),
            new PvtCmdType(PvtReadTypes[15].name, 0, 0),
            new PvtCmdType(PvtReadTypes[16].name, 128, 0),
            new PvtCmdType(PvtReadTypes[17].name, 0, 0),
            new PvtCmdType(PvtReadTypes[18].name, 0, 0),
            new PvtCmdType(PvtReadTypes[19].name, 4, 0),
            new PvtCmdType(PvtReadTypes[20].name, 4, 0),
            new PvtCmdType(PvtReadTypes[21].name, 4, 0),
            new PvtCmdType(PvtReadTypes[22].name, 0, 0),
            new PvtCmdType(PvtReadTypes[23].name, 4, 0),
            new PvtCmdType(PvtReadTypes[24].name, 128, 0),
            new PvtCmdType(PvtReadTypes[25].name, 4, 0),
            new PvtCmdType(PvtReadTypes[26].name, 4, 0),
            new PvtCmdType(PvtReadTypes[27].name, 4, 0),
            new PvtCmdType(PvtReadTypes[28].name, 0, 0),
            new PvtCmdType(PvtReadTypes[29].name, 4, 0),
            new PvtCmdType(PvtReadTypes[30].name, 4, 0),
            new PvtCmdType(PvtReadTypes[31].name, 4, 0),
            new PvtCmdType(PvtReadTypes[32].name, 0, 0),
            new PvtCmdType(PvtReadTypes[33].name, 4, 0),
            new PvtCmdType(PvtReadTypes[34].name, 4, 0)
        };

        /// <summary>
        /// Commands/CmdTypes defined for CMD_SECURITY
        /// </summary>
        public static readonly PvtCmdType[] PvtSecurityTypes = {
            new PvtCmdType("00: Not Implemented", 0, 0),
            new PvtCmdType("01: Get Secure I/F Schemes Supported", 0, 4),
            new PvtCmdType("02: Get Security BIOS WMI Version", 0, 4),
            new PvtCmdType("03: Get BIOS Security Support/Capability", 0, 4),
            new PvtCmdType("04: Not Implemented", 0, 0),
            new PvtCmdType("05: Get BIOS Security Status", 6, 0x4),
            new PvtCmdType("06: Not Implemented", 0, 0),
            new PvtCmdType("07: Set BIOS Pre-boot Authentication Data", 1024, 0),
            new PvtCmdType("08: Verify BIOS Pre-boot Authentication Data", 1024, 0),
            new PvtCmdType("09: Manage Pre-boot ProtectTools User", 1024, 0),
            new PvtCmdType("0A: Verify Pre-boot ProtectTools User", 128, 4),
            new PvtCmdType("0B: Set JavaCard Data", 22, 0),
            new PvtCmdType("0C: Start PT-BIOS Secure Session", 0, 128),
            new PvtCmdType("0D: End PT-BIOS Secure Session", 64, 0),
            new PvtCmdType("0E: Start Update of Keys", 64, 128),
            new PvtCmdType("0F: Complete Update of Keys", 64, 0),
            new PvtCmdType("10: Reset to K1/K2 Keys with Current Keys", 64, 0),
            new PvtCmdType("11: Get System Policy", 0, 128),
            new PvtCmdType("12: Set System Policy", 66, 0),
            new PvtCmdType("13: Get Authentication Status of BIOS Domain", 0, 1024),
            new PvtCmdType("14: Get Pre-boot ProtectTools Users List", 0, 4096),
            new PvtCmdType("15: Not Implemented", 0, 0),
            new PvtCmdType("16: Set/Change User/Token Credentials", 1024, 0),
            new PvtCmdType("17: Get Token Policy for All Users", 0, 128),
            new PvtCmdType("18: Set Token Policy", 128, 0),
            new PvtCmdType("19: Get Password Policy", 0, 128),
            new PvtCmdType("1A: Verify/Validate Windows Password", 1024, 0),
            new PvtCmdType("1B: Get List of Keyboard Layouts Supported", 0, 1024),
            new PvtCmdType("1C: Get HP SpareKey Features", 0, 4),
            new PvtCmdType("1D: Set HP SpareKey Features", 68, 0),
            new PvtCmdType("1E: Get Auth.Next System Capabilities", 0, 128),
            new PvtCmdType("1F: Reset to K1/K2 Keys with Physical Presence", 0, 0),
            new PvtCmdType("20: Force End a PT-BIOS Secure Session", 64, 0),
            new PvtCmdType("21: Manage Pre-boot ProtectTools User", 1024, 0),
            new PvtCmdType("22: Get Per-User Token Policy", 128, 128),
            new PvtCmdType("23: Clear System Policy", 0, 0)
        };

        /// <summary>
        /// Commands/CmdTypes defined for CMD_FLASH
        /// </summary>
        public static readonly PvtCmdType[] PvtFlashTypes = {
            new PvtCmdType("00: Read Flash-in-Progress Bit", 0, 4),
            new PvtCmdType("01: Set Flash-in-Progress Bit", 0, 0),
            new PvtCmdType("02: Clear Flash-in-Progress Bit", 0, 0),
            new PvtCmdType("03: Query System Flash ROM", 128, 128),
            new PvtCmdType("04: Read System Flash ROM", 128, 4096),
            new PvtCmdType("05: Write System Flash ROM", 4096, 0),
            new PvtCmdType("06: Query System Flash ucode", 128, 128)
        };

        /// <summary>
        /// Commands/CmdTypes defined for CMD_COMPUTRACE
        /// </summary>
        public static readonly PvtCmdType[] PvtComputraceTypes = {
            new PvtCmdType(NoCmdType00, 0, 0),
            new PvtCmdType("01: Get Theft Recovery Status", 0, 4),
            new PvtCmdType("02: Activate Theft Recovery", 4, 0),
            new PvtCmdType("03: Deactivate Theft Recovery", 4, 0)
        };

        /// <summary>
        /// Commands/CmdTypes defined for CMD_PMC_MANAGEMENT
        /// </summary>
        public static readonly PvtCmdType[] PvtPMCTypes = {
            new PvtCmdType("00: PMC Capabilities", 0, 128),
            new PvtCmdType("01: Get PMC Data", 0, 128),
            new PvtCmdType("02: Set PMC Configuration", 8, 0)
        };

        /// <summary>
        /// Commands/CmdTypes defined for CMD_SMC_MANAGEMENT
        /// </summary>
        public static readonly PvtCmdType[] PvtSMCTypes = {
            new PvtCmdType("00: SMC File Version", 0, 4),
            new PvtCmdType("01: SMC Capabilities", 0, 128),
            new PvtCmdType("02: Get Key Usage State", 0, 128),
            new PvtCmdType("03: Get SMC Log", 4, 128)
        };

        /// <summary>
        /// Commands/CmdTypes defined for Private WMI Cmd
        /// </summary>
        public static readonly PvtCommand[] PvtCommands = {
            new PvtCommand((uint)Cmd.Read, "Read", PvtReadTypes),
            new PvtCommand((uint)Cmd.Write, "Write", PvtWriteTypes),
            new PvtCommand((uint)Cmd.Security, "Security", PvtSecurityTypes),
            new PvtCommand((uint)Cmd.Flash, "Flash", PvtFlashTypes),
            new PvtCommand((uint)Cmd.Computrace, "Computrace", PvtComputraceTypes),
            new PvtCommand((uint)Cmd.PMCManagement, "PMC Management", PvtPMCTypes),
             new PvtCommand((uint)Cmd.SMCManagement, "SMC Management", PvtSMCTypes)
        };

        #endregion       // Type enum decalarations

        #region Command/CmdType testing

        /// <summary>
        /// Transform command and type strings to their actual integer values, check
        /// arguments, and proccess the request
        /// </summary>
        /// <param name="Command">Integer formatted string containing the command</param>
        /// <param name="CmdType">Integer formatted string containing the command type (between 1 and 10 characters)</param>
        /// <param name="BuffSize">Integer formatted string containing the requested buffer size required to hold the return value</param>
        /// <param name="Offset">Integer formatted string containing the offset into the return value which contains the desired result</param>
        public static bool XmlExecuteMethod(string Command, string CmdType, string BuffSize, string Offset, string Bitmask, ref uint Result)
        {
            // Stays false until the BIOS call succeeds, and every early return hands back this
            // false value.
            bool Valid = false;
            // Defaults used when the matching string is null or empty are command Read, a 4-byte
            // buffer, offset 0 and mask 1, which together return the lowest bit of the first reply
            // byte.
            uint uCommand = (uint)Cmd.Read, uCmdType, BuffSizeULong = 4, OffsetULong = 0;
            uint BitMaskULong = 1;
            // Always empty, because these requests carry no payload.
            byte[] InData;
            // Allocated with BuffSize bytes below; ExecuteMethod can replace it with the reply's
            // own array.
            byte[] OutData;
            uint ReturnCode;
            string OutSig;

            // All values tested below are uint values
            if (UInt32.TryParse(CmdType, out uCmdType) == true)
            {
                // A null or empty Command is let through by the || and keeps the Read default,
                // where TryParse would fail and reject it; any other text must parse as a decimal
                // uint, so "-1" and "0x20000" are rejected and Security must be written "131072".
                if (string.IsNullOrEmpty(Command) || (UInt32.TryParse(Command, out uCommand) == true))
                {
                    // Same pattern for the buffer size, which sets both the array length and,
                    // inside ExecuteMethod, which WMI method is called.
                    if (string.IsNullOrEmpty(BuffSize) || (UInt32.TryParse(BuffSize, out BuffSizeULong) == true))
                    {
                        // Offset indexes one byte of the reply, not a 32-bit word.
                        if (string.IsNullOrEmpty(Offset) || (UInt32.TryParse(Offset, out OffsetULong) == true))
                        {
                            // Bitmask is parsed as decimal as well, so a mask for bits 4 and 5 is
                            // written "48", not "0x30".
                            if (string.IsNullOrEmpty(Bitmask) || (UInt32.TryParse(Bitmask, out BitMaskULong) == true))
                            {
                                // The result byte is read at OutData[Offset], so the offset must
                                // fall inside the requested buffer, which the largest interface
                                // holds at 4096 bytes. This also rejects a buffer size of 0.
                                if (OffsetULong < BuffSizeULong && BuffSizeULong <= 4096)
                                {
                                    // Read passes with any command type, and only a few types of
                                    // the other commands pass; Write, Flash and any unknown
                                    // command fall to default and are rejected.
                                    switch (uCommand)
                                    {
                                        case (uint)Cmd.Security:
                                            // Security passes only types 5 and 30, the latter
                                            // labelled 1E in the table; every other type returns
                                            // false before any WMI call.
                                            switch (uCmdType)
                                            {
                                                // CMD_SECURITY set commands
                                                case 5: // Get BIOS Security Status
                                                case 30: // Get Auth.Next System Capabilities
                                                    break;

                                                // CMD_SECURITY remaining commands
                                                default:
                                                    return Valid;
                                            }
                                            break;

                                        case (uint)Cmd.Computrace:
                                            // Computrace passes only type 1; types 0, 2 and 3 are
                                            // rejected.
                                            if (uCmdType != 1)
                                                return Valid;
                                            break;

                                        case (uint)Cmd.PMCManagement:
                                            // PMC management passes types 0 and 1 and rejects 2
                                            // and above.
                                            if (uCmdType > 1)
                                                return Valid;
                                            break;

                                        case (uint)Cmd.SMCManagement:
                                            // SMC management passes types 0 to 2 and rejects 3 and
                                            // above.
                                            if (uCmdType > 2)
                                                return Valid;
                                            break;

                                        // The default label sits before the Read case; C# matches
                                        // case values, not their order, so Read still reaches its
                                        // own case.
                                        default:
                                            return Valid;

                                        case (uint)Cmd.Read:
                                            // Read types are not checked against PvtReadTypes, so
                                            // any uint type is sent on.
                                            break;
                                    }

                                    // Process input
                                    InData = new byte[0];

                                    // Prepare value returned from BIOS
                                    OutData = new byte[BuffSizeULong];

                                    // Execute command
                                    ReturnCode = PrivateWMI.ExecuteMethod(uCommand, uCmdType, InData, ref OutData, out OutSig);

                                    // Check result
                                    if (Valid = (ReturnCode == 0 && string.Compare(OutSig, "PASS") == 0))
                                    {
                                        // Extract the masked value at the requested offset
                                        Result = (OutData[OffsetULong] & BitMaskULong);
                                        // Shifts mask and value right together until the mask's
                                        // lowest set bit reaches bit 0, so the field comes back
                                        // right-aligned: byte 0x5A with mask 48 (0x30) gives 0x5A
                                        // & 0x30 = 0x10, and four shifts turn 0x10 into 1. A zero
                                        // mask skips the loop and yields 0, and mask bits above
                                        // bit 7 always yield 0 because only one byte is masked.
                                        while (BitMaskULong != 0 && (BitMaskULong & 1) == 0)
                                        {
                                            BitMaskULong >>= 1;
                                            // Moves in step with the mask, so the number of shifts
                                            // equals the position of the mask's lowest set bit.
                                            Result = Result >> 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // This is false for every rejected argument, for any nonzero return code and for any
            // signature other than "PASS". Result is written only when this is true.
            return Valid;
        }



        #endregion  // Command/CmdType testing

        #region WMI Methods

        /// <summary>
        /// Calls the Private WMI "ExecuteMethod" method with the specified 
        /// "WMI interface Command", and "WMI interface CommmandType", and returns the result
        /// </summary>
        /// <param name="Command">Command number from Private WMI interface</param>
        /// <param name="CmdType">CommandType supplied with Command</param>
        /// <returns>Return code, if any, from the Private WMI interface command</returns>
        public static UInt32 ExecuteMethod(UInt32 Command, UInt32 CmdType,
                                           Byte[] InData, ref Byte[] OutData)
        {
            // The reply signature is discarded here, so callers of this overload see only the
            // return code and OutData.
            string OutSig;
            return ExecuteMethod(Command, CmdType, InData, ref OutData, out OutSig);
        }

        /// <summary>
        /// Returns the BIOS return code, 0xFFFFFFFF when no instance answered, or a
        /// ManagementException's error code; OutData is replaced with the reply data only when data
        /// was requested, the code is 0 and the signature matches.
        /// </summary>
        public static UInt32 ExecuteMethod(UInt32 Command, UInt32 CmdType,
                                           Byte[] InData, ref Byte[] OutData, out string OutSig)
        {
            // Replaced by the reply's Sign property once an instance answers; without an answer
            // the OutSig string is built from this initial buffer.
            Byte[] bOutSig = new byte[4];

            // Initialize return value to a none-zero value
            UInt32 ReturnCode = 0xFFFFFFFF;

            // Select interface based on desired data size
            string WMIMethod = (OutData.Length == 0) ? "hpqBIOSInt0" :
                               (OutData.Length <= 4) ? "hpqBIOSInt4" :
                               (OutData.Length <= 128) ? "hpqBIOSInt128" :
                               (OutData.Length <= 1024) ? "hpqBIOSInt1024" : "hpqBIOSInt4096";

            // Assigned before the try so the out parameter is definitely set when a
            // ManagementException is caught, in which case it stays empty.
            OutSig = "";
            // The method name chosen above follows OutData's length: 0 bytes uses the no-data
            // method, 4 or fewer the 4-byte one, 100 the 128-byte one, and anything over 1024,
            // even 5000, the 4096-byte one.
            try
            {
                // Loads the interface class with no context, no timeout limit and amended
                // qualifiers; its method parameters and instances are read from it below.
                ManagementClass bIntMClass = new ManagementClass(WMINameSpace, "hpqBIntM",
                    new ObjectGetOptions(null, TimeSpan.MaxValue, true));

                // Set up Input
                ManagementClass bData_In = new ManagementClass(WMINameSpace, "hpqBDataIn", null);
                // The input data object carries command, type, signature, byte count and payload;
                // XmlExecuteMethod always sends an empty payload, so Size is 0 for its calls.
                bData_In["Command"] = Command;
                bData_In["CommandType"] = CmdType;
                bData_In["Sign"] = InSignature;
                // Taken from InData.Length, so the stated size always matches the payload sent.
                bData_In["Size"] = InData.Length;
                bData_In["hpqBData"] = InData;

                // Obtain in-parameters for the method
                ManagementBaseObject inParams = bIntMClass.GetMethodParameters(WMIMethod);
                // merge the input DATA param into the methodParameters to pass to the lower level function 
                inParams["InData"] = bData_In;

                // Execute the command, get a list of instances of the WMI interface
                foreach (ManagementObject bIntM in bIntMClass.GetInstances())
                {
                    // Invoked on the first instance enumerated; if GetInstances returns none, no
                    // call is made and ReturnCode stays 0xFFFFFFFF.
                    ManagementBaseObject outParams = bIntM.InvokeMethod(WMIMethod, inParams, null);

                    // Send output signature back to caller
                    ManagementBaseObject bData_OutObject = (ManagementBaseObject)outParams.GetPropertyValue("OutData");
                    // Signature and return code are read before any check, so the caller receives
                    // them even when the data is not copied.
                    bOutSig = (Byte[])bData_OutObject["Sign"];
                    ReturnCode = (UInt32)bData_OutObject["rwReturnCode"];

                    // Break if anything other than Passed or Data Pending; otherwise continue to return result
                    if (!(OutData.Length > 0) || ReturnCode != 0 || BitConverter.ToUInt32(bOutSig, 0) != PassSignature)
                    {
                        // Leaves OutData as the caller's array when no data was asked for, the
                        // return code is nonzero, or the signature does not match.
                        break;
                    }

                    // Get the output data; only one parameter in the NumericOutput is used
                    OutData = (Byte[])bData_OutObject["Data"];

                    // OutData now refers to the reply's Data array rather than the one the caller
                    // allocated, and this break means only one instance is ever used.
                    break; // There should always only be one instance
                }

                // The four signature bytes become the OutSig string that XmlExecuteMethod compares
                // with "PASS".
                ASCIIEncoding AE = new ASCIIEncoding();   // convert bytes to string
                OutSig = AE.GetString(bOutSig);

            }
            catch (ManagementException e)
            {
                // WMI failures come back as the exception's error code instead of being thrown, so
                // callers must treat any nonzero value as failure; OutSig stays empty here.
                ReturnCode = (UInt32)e.ErrorCode;
            }
            catch (System.Exception e)
            {
                // Any other exception is rethrown as a plain Exception whose message names the
                // command and type; the original exception is not attached as the inner exception.
                throw new System.Exception("PrivateWMI ExecuteMethod system error '"
                    + e.Message
                    + "' occurred, command = " + Command.ToString()
                    + " type = " + CmdType.ToString());
            }
            // Zero means the interface reported success; pair it with OutSig to know whether
            // OutData holds reply data.
            return ReturnCode;
        }

        /// <summary>
        /// Given a 32-bit error code, returns a user-friendly string describing the error
        /// </summary>
        /// <param name="Code">32-bit error code</param>
        /// <returns>User-friendly error message</returns>
        public static string GetErrorCode(UInt32 Code)
        {
            // The range check compares the whole Code against the table length.
            if (Code >= ErrorCodes.Length)
            {
                // Codes 52 (0x34) and above have no table entry and get this fixed message instead
                // of an index error.
                return "Invalid Private WMI error code";
            }
            else
            {
                // Index equals code, so 0x21 (33) returns "21h: Invalid theft recovery key".
                return ErrorCodes[Code];
            }
        }

        #endregion  // WMI Methods

        #region Error codes

        /// <summary>
        /// Defines all valid error codes returned from the BIOS
        /// Cross-reference with specific Private WMI Command/CmdType return codes
        /// </summary>
        public static readonly string[] ErrorCodes = {
            /* 0 */     "00h: Command completed successfully",
            /* 1 */     "01h: Data pending",
            /* 2 */     "02h: Invalid signature",
            /* 3 */     "03h: Invalid command value",
            /* 4 */     "04h: Invalid command type",
            /* 5 */     "05h: Invalid data size",
            /* 6 */     "06h: Invalid command parameter",
            /* 7 */     "07h: Secure/encrypted command required",
            /* 8 */     "08h: No secure session established",
            /* 9 */     "09h: Secure session already established",
            /* A */     "0Ah: Secure session failed",
            /* B */     "0Bh: Other permission/authentication failed",
            /* C */     "0Ch: Invalid username ",
            /* D */     "0Dh: Hardware error",
            /* E */     "0Eh: Invalid administrator password",
            /* F */     "0Fh: Invalid number of bytes to read/write from/to flash",
            /* 10 */    "10h: Invalid offset for flash read/write",
            /* 11 */    "11h: Invalid flash interface version",
            /* 12 */    "12h: Invalid flash checksum",
            /* 13 */    "13h: Flash already in progress",
            /* 14 */    "14h: Flash-in-progress not set",
            /* 15 */    "15h: Unkown error",
            /* 16 */    "16h: Unkown error",
            /* 17 */    "17h: Unkown error",
            /* 18 */    "18h: Unkown error",
            /* 19 */    "19h: Unkown error",
            /* 1A */    "1Ah: Unkown error",
            /* 1B */    "1Bh: Unkown error",
            /* 1C */    "1Ch: Generic/other error",
            /* 1D */    "1Dh: Unkown error",
            /* 1E */    "1Eh: Unkown error",
            /* 1F */    "1Fh: Unkown error",
            /* 20 */    "20h: Theft recovery key already activated",
            /* 21 */    "21h: Invalid theft recovery key",
            /* 22 */    "22h: Retry count exceeded",
            /* 23 */    "23h: Theft recovery key does not match",
            /* 24 */    "24h: User name already exists",
            /* 25 */    "25h: User(s) not present",
            /* 26 */    "26h: Auth.Next System policy not set",
            /* 27 */    "27h: BIOS Domain not enabled",
            /* 28 */    "28h: BIOS Admin password does not meet password policy requirements",
            /* 29 */    "29h: Windows user password cannot be verified at BIOS domain",
            /* 2A */    "2Ah: Unkown error",
            /* 2B */    "2Bh: Unkown error",
            /* 2C */    "2Ch: Unkown error",
            /* 2D */    "2Dh: Unkown error",
            /* 2E */    "2Eh: Unkown error",
            /* 2F */    "2Fh: Unkown error",
            /* 30 */    "30h: Auth.Next Token policy not set",
            /* 31 */    "31h: HP SpareKey override policy not set",
            /* 32 */    "32h: User count exceeded",
            /* 33 */    "33h: Keyboard layout supplied is not supported by the BIOS"
        };

        #endregion  // Error codes
    }

}
