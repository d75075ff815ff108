/*
 * One list of produced works (pictures, animations or videos) in the opus tab. Its children are
 * OpusItemViewModels, which call ClearAllSelectors before selecting themselves, so one item of the
 * list is selected at a time. ToString gives the list's header text.
 */
using VirtualCamera.Resources;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public class OpusPanelViewModel : TreeViewModel
    {
        /// <summary>
        /// String key of the header text.
        /// </summary>
        private string _headerKey;

        public OpusPanelViewModel(string headerKey)
        {
            _headerKey = headerKey;
        }

        public void ClearAllSelectors()
        {
            foreach (TreeViewItemModel item in this.Children)
            {
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// ToString methods returns header text.
        /// </summary>
        /// <returns>Header text.</returns>
        public override string ToString()
        {
            return CaptureStrings.GetString(_headerKey);
        }
    }
}
