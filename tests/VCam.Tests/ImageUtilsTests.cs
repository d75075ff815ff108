/*
 * Checks that ImageUtils.CreateBitmap copies the bytes of a COM IStream into a file, replacing an
 * existing longer file instead of leaving its trailing bytes behind. The test stream serves data
 * only through Read and Stat.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using VirtualCamera.UICore;
using Xunit;

namespace VCam.Tests
{
    public class ImageUtilsTests
    {
        /// <summary>
        /// In-memory IStream over a fixed array; every member other than Read and Stat throws
        /// NotSupportedException.
        /// </summary>
        private class BytesStream : IStream
        {
            private readonly byte[] _data;

            public BytesStream(byte[] data)
            {
                _data = data;
            }

            public void Read(byte[] pv, int cb, IntPtr pcbRead)
            {
                // Copies from the start of the array on every call and never writes pcbRead, so it
                // only behaves correctly for a single read of up to cb bytes.
                Array.Copy(_data, pv, Math.Min(cb, _data.Length));
            }

            public void Stat(out STATSTG pstatstg, int grfStatFlag)
            {
                // Reports only the length, in cbSize; the other STATSTG fields keep their default
                // values.
                pstatstg = new STATSTG { cbSize = _data.Length };
            }

            public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotSupportedException(); }
            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
            public void SetSize(long libNewSize) { throw new NotSupportedException(); }
            public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
            public void Commit(int grfCommitFlags) { throw new NotSupportedException(); }
            public void Revert() { throw new NotSupportedException(); }
            public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
            public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
            public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
        }

        [Fact]
        public void CreateBitmapReplacesLargerFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                // Six bytes are written first, so a write that only overwrote the start would
                // leave 1, 2, 3, 9, 9, 9 and fail the equality check below.
                File.WriteAllBytes(file, new byte[] { 9, 9, 9, 9, 9, 9 });

                Assert.True(ImageUtils.CreateBitmap(new BytesStream(new byte[] { 1, 2, 3 }), file));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
            }
            finally
            {
                // Deleting in finally removes the temp file even when an assertion fails.
                File.Delete(file);
            }
        }
    }
}
