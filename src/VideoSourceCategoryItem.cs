/*
 * Menu item for a video source; it pairs a VideoSourceType with the name and image held by
 * BaseCategoryItem.
 */
using System;
using System.Windows;
using VirtualCamera.Resources;
using VirtualCamera.UICore;
using VirtualCamera.Serialization;

namespace VirtualCamera
{
    #region VideoSourceCategoryItem

    /// <summary>
    /// It represents each item in the VideoSourcesMenuCategory
    /// </summary>
    public class VideoSourceCategoryItem : BaseCategoryItem
    {
        #region Fields

        /// <summary>
        /// Set at construction and changeable through Type, whose setter only assigns the field and
        /// raises no property-change notice.
        /// </summary>
        private VideoSourceType _type;

        #endregion
        #region Ctors

        /// <summary>
        /// Reinitializes a VideoSourceCategoryItem instance.
        /// </summary>
        /// <param name="type">Video source type.</param>
        /// <param name="name">Video source name.</param>
        /// <param name="image">Image file url.</param>
        public VideoSourceCategoryItem(VideoSourceType type, string name, Uri image)
            : base(name, image)
        {
            _type = type;
        }

        #endregion

        #region Properties

        public VideoSourceType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        #endregion
    }

    #endregion
}
