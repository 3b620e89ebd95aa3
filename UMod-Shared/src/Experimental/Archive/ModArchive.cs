/*
 * Two internal holders for mod archive data: ModArchive keeps a stream that must not be null, and
 * ModArchiveEntry pairs an archive path with a data stream that it owns and disposes.
 */
using System;

namespace UMod.Shared.Experimental.Archive
{
    internal sealed class ModArchive
    {
        private System.IO.Stream stream = null;
        public ModArchive(System.IO.Stream stream)
        {
            if(stream == null)
                throw new ArgumentNullException("stream");
            this.stream = stream;
        }
    }

    internal sealed class ModArchiveEntry : IDisposable
    {
        private string archivePath = null;
        private System.IO.Stream data = null;

        internal ModArchiveEntry(string archivePath, System.IO.Stream data)
        {
            this.archivePath = archivePath;
            this.data = data;
        }

        /// <summary>
        /// Disposing twice is harmless because the stream field is set to null after its first
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            if(data != null)
            {
                data.Dispose();
                data = null;
            }
        }
    }
}
