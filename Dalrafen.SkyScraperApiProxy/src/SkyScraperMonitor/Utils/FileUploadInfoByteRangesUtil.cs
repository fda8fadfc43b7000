using System;

namespace Dalrafen.SkyScraperMonitor.Utils
{
    /// <summary>
    /// Splits totalLength into numberOfChunks byte ranges. Callers call SetNextIteration(iter)
    /// first, then CurrentIterationByteRange, and stop when SetNextIteration returns false.
    /// </summary>
    class FileUploadInfoByteRangesUtil
    {
        readonly long _totalLength;
        long _byteRange;
        long _bytesLeftToSend;
        long _endBytes;

        public FileUploadInfoByteRangesUtil (long totalLength, int numberOfChunks)
        {
            // One chunk would divide by zero below, and zero or negative counts give a zero or
            // negative range.
            if (numberOfChunks <= 1)
            {
                throw new ArgumentException ("Number of chunks must be greater than 1");
            }

            _totalLength = totalLength;
            // Example: 1000 bytes in 5 chunks gives 1000 / 4 = 250 per chunk. With 1001 bytes it
            // is still 250, leaving a final range of 1 byte.
            _byteRange = totalLength / (numberOfChunks - 1); // div by less a chunk so final chunk has a real chunk size
            _bytesLeftToSend = -1;
            _endBytes = _byteRange;
        }

        /// <summary>
        /// Max chunk size for this current iteration. May be modified by SetNextIteration so should always be called afterwards
        /// </summary>
        /// <returns>number of bytes in this chunk.</returns>
        internal long CurrentIterationByteRange ()
        {
            // The smaller remainder is returned for this iteration only, so later SetNextIteration
            // calls still multiply by the full range.
            if (_bytesLeftToSend < _byteRange && _bytesLeftToSend > 0)
            {
                return _bytesLeftToSend;
            }

            return _byteRange;
        }

        /// <summary>
        /// Sets all the bytesranges up for the next iteration.
        /// </summary>
        /// <returns>True when the chunk is valid</returns>
        /// <param name="iter">The current iteration we're about to upload.</param>
        internal bool SetNextIteration(int iter)
        {
            // With 1000 bytes and a range of 250, iter 4 leaves 0, which still returns true, and
            // iter 5 leaves -250, which returns false.
            _bytesLeftToSend = _totalLength - (_byteRange * iter);
            if (_bytesLeftToSend < _byteRange)
            {
                // The last range is clamped to the total length rather than stepping past the end.
                _endBytes = _totalLength;
            }
            else
            {
                _endBytes += _byteRange;
            }

            return _bytesLeftToSend >= 0;
        }
    }
}
