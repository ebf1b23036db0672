/*
 * Plain data holders: PvtCmdType pairs a name with input and output sizes, and PvtCommand groups a
 * numeric value and a name with an array of such types.
 */
using System;
using System.Management;

namespace ConfigInfo.WMI
{
    public class PvtCmdType
    {
        public string name;
        public UInt32 insize;
        public UInt32 outsize;

        public PvtCmdType(string cmdname, UInt32 inputsize, UInt32 outputsize)
        {
            name = cmdname;
            insize = inputsize;
            outsize = outputsize;
        }
    }

    /// <summary>
    /// The types array is kept as passed and not copied or checked for null.
    /// </summary>
    public class PvtCommand
    {
        public string name;
        public UInt32 value;
        public PvtCmdType[] types;

        public PvtCommand(UInt32 cmdvalue, string cmdname, PvtCmdType[] cmdtypes)
        {
            value = cmdvalue;
            name = cmdname;
            types = cmdtypes;
        }
    }
}
