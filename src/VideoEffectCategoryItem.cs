/*
 * Gallery entry that pairs a video effect kind with the name and image kept by the base category
 * item. The kind can still be changed after construction.
 */
using System;

namespace VirtualCamera
{
    public class VideoEffectCategoryItem : BaseCategoryItem
    {
        private VideoEffectType _type;
        public VideoEffectCategoryItem(VideoEffectType type, string name, Uri image) : base(name, image)
        {
            _type = type;
        }

        public VideoEffectType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
    }
}
