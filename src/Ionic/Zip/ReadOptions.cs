using System;
using System.IO;
using System.Text;

namespace Ionic.Zip
{
    /// <summary>
    ///   A class for collecting the various options that can be used when
    ///   reading zip files for extraction or update.
    /// </summary>
    public class ReadOptions
    {
        /// <summary>
        ///   An event handler for Read operations.
        /// </summary>
        public EventHandler<ReadProgressEventArgs> ReadProgress;

        /// <summary>
        ///   The <c>System.IO.TextWriter</c> to use for writing verbose status messages
        ///   during operations on the zip archive.
        /// </summary>
        public TextWriter StatusMessageWriter;

        /// <summary>
        ///   The <c>System.Text.Encoding</c> to use when reading in the zip archive.
        /// </summary>
        public Encoding Encoding;
    }
}
