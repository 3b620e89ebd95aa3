/*
 * Presents a window of a larger stream, starting at a given offset and spanning a fixed length, as
 * a stream of its own. Positions are translated by adding or subtracting the start offset, and
 * reads, writes and seeks all go to the base stream, so the window shares its position with that
 * stream. Disposing the sub stream also disposes the base stream, after which each member that
 * calls CheckDisposed throws ObjectDisposedException.
 */
using System;
using System.IO;

namespace UMod.Shared.Experimental.Archive
{
    internal sealed class SubStream : Stream
    {
        private Stream baseStream = null;
        private long startOffset = 0;
        private long length = 0;

        public override bool CanRead { get { CheckDisposed(); return baseStream.CanRead; } }
        public override bool CanSeek { get { CheckDisposed(); return baseStream.CanSeek; } }
        public override bool CanWrite { get { CheckDisposed(); return baseStream.CanWrite; } }
        public override long Length { get { return length; } }
        public override long Position
        {
            get
            {
                CheckDisposed();
                // Example: with a start offset of 100 and the base stream at 130, the reported
                // position is 30.
                return baseStream.Position - startOffset;
            }
            set
            {
                CheckDisposed();
                if (value < 0)
                    throw new System.InvalidOperationException("Cannot move position to a negative value");
                baseStream.Position = startOffset + value;
            }
        }

        public SubStream(Stream baseStream, long offset, long length)
        {
            if(baseStream == null)
                throw new System.ArgumentNullException("baseStream");
            //Set position to offset, this.length bytes from now
            this.baseStream = baseStream;
            this.startOffset = offset;
            this.length = length;
            // The base stream is moved to the window start here, so the first read begins at
            // offset; a base stream that cannot seek fails at construction.
            this.baseStream.Seek(offset, SeekOrigin.Begin);
        }

        public override void Flush()
        {
            CheckDisposed();
            baseStream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            CheckDisposed();
            switch (origin)
            {
                case SeekOrigin.Begin:
                    if (offset < 0)
                        throw new System.InvalidOperationException("Cannot seek to a position before the stream origin");
                    baseStream.Position = startOffset + offset;
                    break;

                case SeekOrigin.Current:
                    //Base stream check will throw exception on Get/SetPosition
                    long target = baseStream.Position + offset;
                    // Example: start offset 100, base position 110 and offset -20 give target 90,
                    // which is 10 before the window start and throws.
                    if ((target - startOffset) < 0)
                        throw new System.InvalidOperationException("Cannot seek to a position before the stream origin");
                    baseStream.Position = target;
                    break;

                case SeekOrigin.End:
                    // Offsets here are relative to the window end: with length 50 and offset -10
                    // the base moves to start offset plus 40.
                    if ((length + offset) < 0)
                        throw new System.InvalidOperationException("Cannot seek to a position before the stream origin");
                    baseStream.Position = startOffset + (length + offset);
                    break;

                default:
                    throw new System.ArgumentException("Invalid seek origin");
            }
            return baseStream.Position - startOffset;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("The length of a sub stream cannot be changed once created");
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckDisposed();
            // Compares the absolute end of the requested read with the window end; with start 100,
            // length 50 and base position 140, a count of 11 reaches 151 and throws while 10 is
            // allowed.
            long requestedBytes = (baseStream.Position + count);
            if (requestedBytes > startOffset + length)
                throw new System.InvalidOperationException("Attempted to read too much data from stream");
            return baseStream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckDisposed();
            baseStream.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                if(baseStream != null)
                {
                    // Exceptions from disposing the base stream are swallowed, and nulling the
                    // field makes a second Dispose do nothing and marks the sub stream as disposed
                    // for CheckDisposed.
                    try { baseStream.Dispose(); } catch { }
                    baseStream = null;
                }
            }
        }

        private void CheckDisposed()
        {
            if(baseStream == null)
                throw new ObjectDisposedException("SubStream");
        }
    }
}
