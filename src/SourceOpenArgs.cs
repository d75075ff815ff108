/*
 * Carries the source type and path that HandleEditingActionEvent reads when opening a source.
 */
using System;

namespace VirtualCamera
{
    public class SourceOpenArgs
    {
        #region Properties
        public SourceType Type
        { get; set; }
        public string Path
        { get; set; }
        #endregion 
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">source type</param>
        /// <param name="path">file path</param>
        public SourceOpenArgs(SourceType type, string path)
        {
            Type = type;
            Path = path;
        }
    }
}
