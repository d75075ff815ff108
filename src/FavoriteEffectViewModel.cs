/*
 * Keeps the favourites list as a tree node whose children are effect items. Items are added when
 * an AddToFavorites event arrives, rebuilt at startup from a saved cache, and written back on
 * dispose. The constructor subscribes first and then calls Load, which queues one parse request
 * per cached entry on the shared asset manager. Each parsed asset comes back through
 * request_OnProgressChanged and is appended. Save writes each child's GUID string into the cache,
 * and Load hands each stored string to the parser as EffectGuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VirtualCamera.UICore;
using VirtualCamera.Serialization;
using VirtualCamera.Resources;

namespace VirtualCamera
{
    public class FavoriteEffectViewModel : EffectsViewModel
    {
        /// <summary>
        /// Whatever type is passed, the base is built with Favorites, so it skips the first page
        /// enumeration; the base also creates the shared _effectsManager if needed, which Load then
        /// relies on.
        /// </summary>
        public FavoriteEffectViewModel(VideoEffectType type, VideoEffectPanelViewModel parent)
            : base(VideoEffectType.Favorites, parent)
        {
            // Subscribe favorite effect adding in effect control panel when added to favorite list from effect list panel
            ControlPanelViewModel.EventAggregator.GetEvent<EffectEvent>().Subscribe(HandleEvent, true);

            // Load favorites from cache
            Load();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Save();
                ControlPanelViewModel.EventAggregator.GetEvent<EffectEvent>().Unsubscribe(HandleEvent);
            }
            base.Dispose(disposing);
        }

        public void RemoveEffect(VideoEffectItemViewModel effect)
        {
            this.Children.Remove(effect);
        }

        private void HandleEvent(EffectEventArgs e)
        {
            // Other event types are ignored here, as is a parameter that is not an EffectAsset.
            if (e.Type == EffectEventType.AddToFavorites)
            {
                EffectAsset effectAsset = e.Parameter as EffectAsset;
                if (effectAsset != null)
                {
                    // Check in case adding asset several times
                    foreach (VideoEffectItemViewModel exist in Children)
                    {
                        // An effect already listed (same GUID) ends the handler, so repeated
                        // adds of one effect keep a single entry.
                        if (exist.GUID == effectAsset.GUID)
                        {
                            return;
                        }
                    }

                    VideoEffectItemViewModel effectViewModel = new VideoEffectItemViewModel(effectAsset, this);
                    Children.Add(effectViewModel);
                }
            }
        }

        #region Load and Save(for keeping favorite instances after app restarting)
        private void Load()
        {
            FavEffectCache cache = FavEffectCache.Load();
            if (cache != null)
            {
                foreach (string effect in cache.EffectFiles)
                {
                    EffectRequest request = new EffectRequest();
                    request.RequestType = RequestType.Parse;
                    request.OnProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(request_OnProgressChanged);
                    request.Param = new ParseEffectParam { EffectGuid = effect};
                    _effectsManager.AddEffectRequest(request);
                }
            }
        }
        void request_OnProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            EffectCreatedProgressEventArgs createArgs = e.UserState as EffectCreatedProgressEventArgs;
            if (createArgs != null)
            {
                EffectAsset asset = createArgs.Result as EffectAsset;
                if (asset != null)
                {
                    VideoEffectItemViewModel effectViewModel = new VideoEffectItemViewModel(asset, this);
                    this.Children.Add(effectViewModel);
                }
            }
        }

        private void Save()
        {
            // The cache is built from scratch from the current children only, not merged with what
            // Load read.
            FavEffectCache cache = new FavEffectCache();
            List<string> effects = new List<string>();
            foreach (VideoEffectItemViewModel exist in Children)
            {
                effects.Add(exist.GUID.ToString()); // Kept GUID only
            }
            cache.EffectFiles = effects;
            cache.Save();
        }
        #endregion
    }
}
