/*
 * Holds a source Uri that the private Thumbnail property returns unchanged.
 */
using System;

namespace VirtualCamera.UICore
{
    public class VideoFrame
    {
        private Uri _source;

        private Uri Thumbnail
        {
            get
            {
                return _source;
            }
        }
    }
}
