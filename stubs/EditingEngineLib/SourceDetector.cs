/*
 * Plain stand-in for the native editing engine's COM type library: the source detector that grabs
 * a frame of a media file. On a machine that has the engine, the engine's interop assembly
 * replaces this library.
 */
using System.Runtime.InteropServices.ComTypes;

namespace EditingEngineLib
{
    public class SourceDetectorClass
    {
        /// <summary>
        /// Nothing is decoded, so no frame is grabbed; callers treat null as no thumbnail.
        /// </summary>
        public IStream GrabThumbail(string file, int time, int width, int height)
        {
            return null;
        }
    }
}
