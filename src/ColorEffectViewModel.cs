/*
 * Links six colour sliders to the editing engine. Brightness, Contrast, Hue, Red, Green and Blue
 * each store a double, cut it to an int, pass it to EditingEngineWrapper.Instance and then raise
 * PropertyChanged. While a slider thumb is dragged, the handlers that OnLoaded attaches push the
 * slider's value to the same field and engine call, so the picture follows the drag. OnLoaded must
 * receive the view element before dragging has any effect. OnUnloaded, reached through the command
 * or the element's own Unloaded event, detaches those handlers by finding the same named sliders.
 * Restoring settings resets every value through the setters, so both the engine and any bindings
 * see the defaults.
 */
using System;
using VirtualCamera.UICore;
using System.Windows.Controls;
using System.Windows;

namespace VirtualCamera
{
    /// <summary>
    /// Model for the colour effect panel. Its state is the six doubles below, and the engine only
    /// receives them truncated toward zero, so 12.9 arrives as 12 and -3.9 as -3.
    /// </summary>
    public class ColorEffectViewModel : EffectsViewModel
    {
        #region Member Variables
        private double _brightness;
        private double _contrast;
        /// <summary>
        /// Hue starts at 100 rather than 0, and OnRestoreSettings resets it to the same 100; the
        /// other five values start and reset at 0.
        /// </summary>
        private double _hue = 100;
        private double _red;
        private double _green;
        private double _blue;
        #endregion

        #region Construtor
        public ColorEffectViewModel(VideoEffectType type, VideoEffectPanelViewModel parent)
            : base(type, parent)
        {
        }
        #endregion

        #region Propoerty
        public double Brightness
        {
            get
            {
                return _brightness;
            }
            set
            {
                // There is no range or equality check, so every assignment calls the engine and
                // raises PropertyChanged, even one that repeats the current value.
                _brightness = value;
                EditingEngineWrapper.Instance.AdjustBrightness((int)_brightness);
                this.OnPropertyChanged("Brightness");
            }
        }

        public double Contrast
        {
            get
            {
                return _contrast;
            }
            set
            {
                _contrast = value;
                EditingEngineWrapper.Instance.AdjustContrast((int)_contrast);
                this.OnPropertyChanged("Contrast");
            }
        }

        public double Hue
        {
            get
            {
                return _hue;
            }
            set
            {
                _hue = value;
                EditingEngineWrapper.Instance.AdjustHue((int)_hue);
                this.OnPropertyChanged("Hue");
            }
        }

        public double Red
        {
            get
            {
                return _red;
            }
            set
            {
                _red = value;
                EditingEngineWrapper.Instance.AdjustRed((int)_red);
                this.OnPropertyChanged("Red");
            }
        }

        public double Green
        {
            get
            {
                return _green;
            }
            set
            {
                _green = value;
                EditingEngineWrapper.Instance.AdjustGreen((int)_green);
                this.OnPropertyChanged("Green");
            }
        }

        public double Blue
        {
            get
            {
                return _blue;
            }
            set
            {
                _blue = value;
                EditingEngineWrapper.Instance.AdjustBlue((int)_blue);
                this.OnPropertyChanged("Blue");
            }
        }
        #region Commands
        /// <summary>
        /// Each read of this property builds a new DelegateCommand. OnLoaded only acts when the
        /// command parameter is a FrameworkElement.
        /// </summary>
        public System.Windows.Input.ICommand ILoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnLoaded);
            }
        }

        public System.Windows.Input.ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnUnloaded);
            }
        }

        public System.Windows.Input.ICommand IRestoreSettingsCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnRestoreSettings);
            }
        }
        #endregion
        #endregion

        #region EventHandler
        private void OnLoaded(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                // Removing before adding keeps at most one Unloaded subscription from this view
                // model, even if Loaded fires more than once for the same element.
                element.Unloaded -= new RoutedEventHandler(element_Unloaded);
                element.Unloaded += new RoutedEventHandler(element_Unloaded);
                // FindName looks the name up in the element's namescope. A slider that is missing,
                // or is not a Slider, is skipped without error.
                Slider brightnessSlider = element.FindName("BrightnessSlider") as Slider;
                if (brightnessSlider != null)
                {
                    // AddHandler on the slider catches Thumb.DragDeltaEvent bubbling up from the
                    // slider's own thumb. The handler's sender is therefore the slider itself, and
                    // each drag step is reported.
                    brightnessSlider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.brightnessSlider_DragDelta));
                }
                Slider contrastSlider = element.FindName("ContrastSlider") as Slider;
                if (contrastSlider != null)
                {
                    contrastSlider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.contrastSlider_DragDelta));
                }

                Slider hueSlider = element.FindName("HueSlider") as Slider;
                if (hueSlider != null)
                {
                    hueSlider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.hueSlider_DragDelta));
                }

                Slider redSlider = element.FindName("RedSlider") as Slider;
                if (redSlider != null)
                {
                    redSlider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.redSlider_DragDelta));
                }
                Slider greenSlider = element.FindName("GreenSlider") as Slider;
                if (greenSlider != null)
                {
                    greenSlider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.greenSlider_DragDelta));
                }

                Slider blueSlider = element.FindName("BlueSlider") as Slider;
                if (blueSlider != null)
                {
                    blueSlider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.blueSlider_DragDelta));
                }
            }
        }

        /// <summary>
        /// Lets the element's own Unloaded event run the same cleanup as IUnloadedCommand. The
        /// element is passed as the sender on which OnUnloaded looks up the sliders.
        /// </summary>
        private void element_Unloaded(object sender, RoutedEventArgs e)
        {
            OnUnloaded(sender);
        }

        /// <summary>
        /// Assigns through the property setters rather than the fields, so each reset value reaches
        /// the engine and raises PropertyChanged for any binding.
        /// </summary>
        private void OnRestoreSettings(object sender)
        {
            this.Brightness = 0;
            this.Contrast = 0;
            this.Hue = 100;
            this.Red = 0;
            this.Green = 0;
            this.Blue = 0;
        }

        private void brightnessSlider_DragDelta(object sender
            , System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Writes the field, not the property, so no PropertyChanged is raised for each drag
            // step, yet the getter still returns the dragged value afterwards. The cast on sender
            // relies on this handler being attached to a Slider in OnLoaded.
            _brightness = (sender as Slider).Value;
            EditingEngineWrapper.Instance.AdjustBrightness((int)_brightness);
        }

        private void contrastSlider_DragDelta(object sender
          , System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Same pattern as the brightness handler: the field and the engine are updated without
            // change notification.
            _contrast = (sender as Slider).Value;
            EditingEngineWrapper.Instance.AdjustContrast((int)_contrast);
        }

        private void hueSlider_DragDelta(object sender
          , System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The hue is truncated to an int before it reaches the engine, so dragging from 100.0
            // to 100.8 leaves the engine at 100.
            _hue = (sender as Slider).Value;
            EditingEngineWrapper.Instance.AdjustHue((int)_hue);
        }

        private void redSlider_DragDelta(object sender
          , System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            _red = (sender as Slider).Value;
            EditingEngineWrapper.Instance.AdjustRed((int)_red);
        }

        private void greenSlider_DragDelta(object sender
         , System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            _green = (sender as Slider).Value;
            EditingEngineWrapper.Instance.AdjustGreen((int)_green);
        }

        private void blueSlider_DragDelta(object sender
         , System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            _blue = (sender as Slider).Value;
            EditingEngineWrapper.Instance.AdjustBlue((int)_blue);
        }

        /// <summary>
        /// Reverses OnLoaded's per-slider handlers. It does not remove the Unloaded subscription
        /// that OnLoaded added.
        /// </summary>
        private void OnUnloaded(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                Slider brightnessSlider = element.FindName("BrightnessSlider") as Slider;
                if (brightnessSlider != null)
                {
                    // RemoveHandler matches delegates by target and method, so this fresh delegate
                    // removes the one added in OnLoaded. The slider names here must stay in step
                    // with OnLoaded's.
                    brightnessSlider.RemoveHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.brightnessSlider_DragDelta));
                }
                Slider contrastSlider = element.FindName("ContrastSlider") as Slider;
                if (contrastSlider != null)
                {
                    contrastSlider.RemoveHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.contrastSlider_DragDelta));
                }

                Slider hueSlider = element.FindName("HueSlider") as Slider;
                if (hueSlider != null)
                {
                    hueSlider.RemoveHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.hueSlider_DragDelta));
                }

                Slider redSlider = element.FindName("RedSlider") as Slider;
                if (redSlider != null)
                {
                    redSlider.RemoveHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.redSlider_DragDelta));
                }
                Slider greenSlider = element.FindName("GreenSlider") as Slider;
                if (greenSlider != null)
                {
                    greenSlider.RemoveHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.greenSlider_DragDelta));
                }

                Slider blueSlider = element.FindName("BlueSlider") as Slider;
                if (blueSlider != null)
                {
                    blueSlider.RemoveHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                        new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.blueSlider_DragDelta));
                }
            }
        }
        #endregion
    }
}
