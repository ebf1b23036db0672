/*
 * Shared enums and delegates for the zip code. They cover compression method, encryption, the
 * action on existing files and on errors, Zip64 use, entry sources and timestamp kinds. They also
 * define delegate shapes for opening, writing and closing an entry's stream by name.
 */
using System;
using System.IO;

namespace Ionic.Zip
{
    internal enum AddOrUpdateAction
    {
        AddOnly = 0,
        AddOrUpdate = 1,
    }

    public delegate void CloseDelegate(string entryName, Stream stream);

    public enum CompressionMethod
    {
        None = 0,
        Deflate = 8,
    }

    internal enum CryptoMode
    {
        Encrypt = 0,
        Decrypt = 1,
    }

    public enum EncryptionAlgorithm
    {
        None = 0,
        PkzipWeak = 1,
        Unsupported = 4,
    }

    public enum ExtractExistingFileAction
    {
        Throw = 0,
        OverwriteSilently = 1,
        DoNotOverwrite = 2,
        InvokeExtractProgressEvent = 3,
    }

    public delegate Stream OpenDelegate(string entryName);

    public delegate Ionic.Zlib.CompressionLevel SetCompressionCallback(string localFileName, string fileNameInArchive);

    public delegate void WriteDelegate(string entryName, Stream stream);

    public enum Zip64Option
    {
        Default = 0,
        /// <summary>
        /// Never shares the value 0 with Default, so the two are the same at runtime.
        /// Zip64Option.Default == Zip64Option.Never is true, and ToString on 0 may give either
        /// name.
        /// </summary>
        Never = 0,
        AsNecessary = 1,
        Always = 2,
    }

    public enum ZipEntrySource
    {
        None = 0,
        FileSystem = 1,
        Stream = 2,
        ZipFile = 3,
        WriteDelegate = 4,
        JitStream = 5,
        ZipOutputStream = 6,
    }

    /// <summary>
    /// Each member is a distinct bit, so members combine with bitwise or. For example, Windows |
    /// Unix is 6, and None (0) means no timestamp kind is set.
    /// </summary>
    [Flags]
    public enum ZipEntryTimestamp
    {
        None = 0,
        DOS = 1,
        Windows = 2,
        Unix = 4,
        InfoZip1 = 8,
    }

    public enum ZipErrorAction
    {
        /// <summary>
        /// Throw is 0, so an uninitialized ZipErrorAction field defaults to Throw.
        /// </summary>
        Throw = 0,
        Skip = 1,
        Retry = 2,
        InvokeErrorEvent = 3,
    }
}
