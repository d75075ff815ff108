/*
 * Base of the category list items (video sources, video effects, settings pages): it holds the
 * display name and the image that its subclasses pass, for the category lists to show.
 */
using System;

namespace VirtualCamera
{
    public class BaseCategoryItem
    {
        #region Fields

        private string _name;
        private Uri _image;

        #endregion

        #region Ctors

        /// <param name="name">Name shown for the category.</param>
        /// <param name="image">Image file url, or null.</param>
        public BaseCategoryItem(string name, Uri image)
        {
            _name = name;
            _image = image;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
        }

        public Uri Image
        {
            get { return _image; }
        }

        #endregion
    }
}
