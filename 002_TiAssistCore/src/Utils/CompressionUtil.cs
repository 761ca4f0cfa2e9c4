/*
 * Expands compressed data fully into memory: a GZip byte array becomes one byte array, and a ZIP
 * archive becomes a list of name and byte array pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace TiAssist.Core.Utils
{
    public class CompressionUtil
    {

        public class FileEntry
        {
            public string Name { get; set; }
            public byte[] Data { get; set; }

            public FileEntry(string name, byte[] data)
            {
                Name = name;
                Data = data;
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            // Input that is not valid GZip makes the copy below throw.
            using (MemoryStream ms = new MemoryStream(data))
            using (GZipStream decompressionStream = new GZipStream(ms, CompressionMode.Decompress))
            using (var resultStream = new MemoryStream())
            {
                decompressionStream.CopyTo(resultStream);
                return resultStream.ToArray();
            }
        }

        public static List<FileEntry> Unzip(Stream compressedStream)
        {
            var decompressedFiles = new List<FileEntry>();

            // Opened without leaveOpen, the archive disposes compressedStream when it is disposed,
            // so callers cannot reuse the stream.
            using (ZipArchive archive = new ZipArchive(compressedStream, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    using (var entryStream = entry.Open())
                    using (var resultStream = new MemoryStream())
                    {
                        entryStream.CopyTo(resultStream);
                        // entry.Name drops the folder path, so entries from different folders can
                        // share a name, and folder entries give an empty name.
                        decompressedFiles.Add(new FileEntry(entry.Name, resultStream.ToArray()));
                    }
                }
            }

            return decompressedFiles;
        }
    }
}
