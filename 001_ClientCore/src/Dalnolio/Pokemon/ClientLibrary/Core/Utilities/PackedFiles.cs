using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Utilities
{
    /// <summary>
    /// Files packed into one archive (a zip image), read by name.
    /// </summary>
    public class PackedFiles
    {
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();

        private PackedFiles()
        {
        }

        public static PackedFiles CreateFromMemoryImage(byte[] image)
        {
            var packed = new PackedFiles();
            // Every entry is copied out here, so the archive and stream are closed once this
            // returns. A malformed image throws.
            using (var archive = new ZipArchive(new MemoryStream(image), ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    using (var content = new MemoryStream())
                    {
                        using (var stream = entry.Open())
                            stream.CopyTo(content);
                        // Keys are entry names as stored in the zip, folder part included. If a
                        // name appears twice, the last one wins.
                        packed._files[entry.FullName] = content.ToArray();
                    }
                }
            }
            return packed;
        }

        /// <summary>
        /// The bytes of the file, or null where the pack has none of that name.
        /// </summary>
        public byte[] GetFile(string fileName)
        {
            byte[] bytes;
            // Lookup is case-sensitive and must use the archive's own path form.
            return _files.TryGetValue(fileName, out bytes) ? bytes : null;
        }
    }
}
