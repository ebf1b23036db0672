/*
 * Copies the USB connection tree text from a native library into the report and indents every line
 * by four spaces.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ConfigInfo.Utils
{
    public class USBTree
    {
        #region Collect the USB connection tree
        [DllImport("ConfigInfo.dll", CharSet = CharSet.Unicode)]
        private static extern int GetUSBTree(int dwBuffSize, StringBuilder pBuffer);

        public static void GetUSBConnectionTree(Output log)
        {
            StringBuilder USBInfo = new StringBuilder();

            //Get the collection string
            try
            {
                // The first call's return value is used as the needed capacity, and the second
                // call fills the enlarged buffer. Any exception is swallowed, and an empty result
                // writes nothing.
                USBInfo.EnsureCapacity(GetUSBTree(USBInfo.Capacity, USBInfo));
                GetUSBTree(USBInfo.Capacity, USBInfo);
            }
            catch { }

            //Write the info, if we got some
            if (USBInfo.Length > 0)
            {
                USBInfo.Replace("\r\n", "\r\n    ");

                log.WriteLine("    " + USBInfo.ToString());
            }
        } 
        #endregion
    }
}
