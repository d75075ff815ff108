/*
 * Helpers that turn video frames into images. GrabFrame asks a COM SourceDetectorClass from
 * EditingEngineLib for a frame as an IStream, one call at a time. CreateBitmapFromStream and
 * CreateBitmap copy the whole stream into a byte array. The first decodes it into a WPF
 * BitmapFrame; the second writes the bytes to a file unchanged. CreatePngFromBitmap encodes a
 * frame into a PNG file. GrabFrame does not release the IStream it returns, so the caller must.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices.ComTypes;
using EditingEngineLib;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Image utils class.
    /// </summary>
    public class ImageUtils
    {
        /// <summary>
        /// Shared by all GrabFrame calls, so only one detector grabs a frame at a time.
        /// </summary>
        static private object _lockObject = new object();
        /// <summary>
        /// Grab video frame.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="time"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static IStream GrabFrame(string file, int time, int width, int height)
        {
            IStream stream = null;
            lock (_lockObject)
            {
                // A fresh detector is created for each grab and released inside the lock right
                // after use, also when the grab throws; the returned stream itself is not released
                // here.
                SourceDetectorClass  sourceDetector = new SourceDetectorClass();
                try
                {
                    if (sourceDetector != null)
                    {
                        stream = sourceDetector.GrabThumbail(file, time, width, height);
                    }
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceDetector);
                }
            }

            return stream;
        }

        /// <summary>
        /// Create BitmapFrame from IStream.
        /// </summary>
        /// <param name="stream">IStream object.</param>
        /// <returns>BitmapFrame.</returns>
        public static BitmapFrame CreateBitmapFromStream(IStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            System.Runtime.InteropServices.ComTypes.STATSTG stat;
            // Stat reports the stream size in cbSize. The buffer is sized to it and filled by a
            // single Read; IntPtr.Zero means the count of bytes read is not returned.
            stream.Stat(out stat, 0);
            byte[] buffer = new byte[stat.cbSize];
            stream.Read(buffer, (int)stat.cbSize, IntPtr.Zero);
            return BitmapFrame.Create(new MemoryStream(buffer));
        }

        /// <summary>
        /// Create bitmap file.
        /// </summary>
        /// <param name="stream"></param> 
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static bool CreateBitmap(IStream stream, string fullName)
        {
            if (stream == null)
            {
                return false;
            }

            FileStream fileStream = null;
            // Exceptions from opening or writing the file propagate to the caller; only a null
            // stream gives false. FileMode.Create truncates an existing file, and the finally
            // closes the file on every path.
            try
            {
                fileStream = File.Open(fullName, FileMode.Create);
                System.Runtime.InteropServices.ComTypes.STATSTG stat;
                stream.Stat(out stat, 0);
                byte[] buffer = new byte[stat.cbSize];
                stream.Read(buffer, (int)stat.cbSize, IntPtr.Zero);
                // The bytes go to the file as the stream holds them, with no decoding or
                // re-encoding.
                fileStream.Write(buffer, 0, (int)stat.cbSize);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Create png file.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static bool CreatePngFromBitmap(BitmapFrame frame, string fullName)
        {
            FileStream stream = null;
            // Only NotSupportedException becomes false; any other exception, such as a file access
            // error, propagates. FileMode.Create truncates an existing file.
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(frame);
                stream = File.Open(fullName, FileMode.Create);
                encoder.Save(stream);
                stream.Close();
                return true;
            }
            catch (NotSupportedException)
            {
                return false;
            }
            finally
            {
                // The finally block closes the file on every path, including after an exception.
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }
    }
}
