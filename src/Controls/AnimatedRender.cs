/*
 * Shows the System.Drawing bitmap set to AnimatedBitmap, stepping through the frames of an animated
 * GIF. Setting the bitmap converts each frame to a frozen BitmapSource and reads its delay from the
 * frame delay property (0x5100, hundredths of a second per frame); a DispatcherTimer then moves to
 * the next frame after each delay while the element is loaded. A still image shows its one frame.
 * OnRender draws the current frame over the whole element.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bitmap = System.Drawing.Bitmap;

namespace VirtualCamera.Controls
{
    /// <summary>
    /// Animated image element.
    /// </summary>
    public class AnimatedRender : FrameworkElement
    {
        private const int FrameDelayPropertyId = 0x5100;
        /// <summary>
        /// Delay used for frames that give none.
        /// </summary>
        private const int DefaultDelay = 100;

        private Bitmap _bitmap;
        private List<BitmapSource> _frames;
        /// <summary>
        /// Delay of each frame in milliseconds.
        /// </summary>
        private List<int> _delays;
        private int _currentFrame;
        private DispatcherTimer _timer;

        public AnimatedRender()
        {
            _frames = new List<BitmapSource>();
            _delays = new List<int>();
            _timer = new DispatcherTimer();
            _timer.Tick += new EventHandler(_timer_Tick);
            this.Loaded += new RoutedEventHandler(AnimatedRender_Loaded);
            this.Unloaded += new RoutedEventHandler(AnimatedRender_Unloaded);
        }

        /// <summary>
        /// Gets or sets the bitmap to show.
        /// </summary>
        public Bitmap AnimatedBitmap
        {
            get
            {
                return _bitmap;
            }
            set
            {
                _bitmap = value;
                LoadFrames();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_frames.Count > 0)
            {
                drawingContext.DrawImage(_frames[_currentFrame], new Rect(RenderSize));
            }
        }

        private void LoadFrames()
        {
            _timer.Stop();
            _frames.Clear();
            _delays.Clear();
            _currentFrame = 0;
            if (_bitmap != null)
            {
                FrameDimension dimension = new FrameDimension(_bitmap.FrameDimensionsList[0]);
                int count = _bitmap.GetFrameCount(dimension);
                byte[] delays = null;
                if (Array.IndexOf(_bitmap.PropertyIdList, FrameDelayPropertyId) >= 0)
                {
                    delays = _bitmap.GetPropertyItem(FrameDelayPropertyId).Value;
                }
                for (int i = 0; i < count; i++)
                {
                    _bitmap.SelectActiveFrame(dimension, i);
                    _frames.Add(CreateBitmapSource(_bitmap));
                    int delay = 0;
                    if (delays != null && delays.Length >= (i + 1) * 4)
                    {
                        delay = BitConverter.ToInt32(delays, i * 4) * 10;
                    }
                    _delays.Add(delay > 0 ? delay : DefaultDelay);
                }
                _bitmap.SelectActiveFrame(dimension, 0);
            }
            StartAnimation();
            InvalidateVisual();
        }

        /// <summary>
        /// Copies the active frame of the bitmap into a WPF bitmap through a PNG in memory.
        /// </summary>
        private static BitmapSource CreateBitmapSource(Bitmap bitmap)
        {
            using (Bitmap frame = new Bitmap(bitmap))
            using (MemoryStream stream = new MemoryStream())
            {
                frame.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapFrame source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                source.Freeze();
                return source;
            }
        }

        private void StartAnimation()
        {
            if (_frames.Count > 1 && IsLoaded)
            {
                _timer.Interval = TimeSpan.FromMilliseconds(_delays[_currentFrame]);
                _timer.Start();
            }
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            _currentFrame = (_currentFrame + 1) % _frames.Count;
            _timer.Interval = TimeSpan.FromMilliseconds(_delays[_currentFrame]);
            InvalidateVisual();
        }

        private void AnimatedRender_Loaded(object sender, RoutedEventArgs e)
        {
            StartAnimation();
        }

        private void AnimatedRender_Unloaded(object sender, RoutedEventArgs e)
        {
            // A stopped timer no longer holds the element, so a closed dialog can be collected.
            _timer.Stop();
        }
    }
}
