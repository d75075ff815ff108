/*
 * Lets the user turn a chosen image file into an effect file of a chosen type, then registers that
 * file with the effects asset manager. The type list holds localized names. The same localized
 * strings are compared again to map a selection to an EffectType and then to a subfolder name, so
 * these lists must stay in step. Picking a file previews it and proposes its base name as the
 * effect name, and picking the scene type shows extra corner fields. OnOK validates the inputs,
 * builds a unique .efc path under the type's folder, creates the effect through the engine and
 * closes the dialog.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using VirtualCamera.Windows;
using EditingEngineLib;
using System.IO;
using VirtualCamera.Controls;
using System.Collections.ObjectModel;

namespace VirtualCamera
{
    /// <summary>
    /// Interaction logic for EffectCreator.xaml
    /// </summary>
    public partial class EffectCreator : BaseSettingsDialog
    {
        /// <summary>
        /// Localized display names in the order the type list shows them; each must match a branch
        /// in GetTypeByString or it maps to the default type.
        /// </summary>
        ObservableCollection<string> _effectTypes;

        public EffectCreator()
            : base()
        {
            InitializeComponent();

            _effectTypes = new ObservableCollection<string>();
            _effectTypes.Add(VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Animation"));
            _effectTypes.Add(VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Pendant"));
            _effectTypes.Add(VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Background"));
            _effectTypes.Add(VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Border"));
            _effectTypes.Add(VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Scene"));
            _effectTypes.Add(VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Distortion"));
            // Binding against the window itself is what lets the XAML reach EffectTypes.
            DataContext = this;

            // OnOK detaches the file selector handler before closing; the selection handler stays
            // attached.
            this.FileSelector.OnTextChanged += new FileSelector.OnTextChangedEvent(FileSelector_OnTextChanged);
            this.EffectTypesBox.SelectionChanged += new SelectionChangedEventHandler(EffectTypesBox_SelectionChanged);
        }

        public ObservableCollection<string> EffectTypes
        {
            get
            {
                return _effectTypes;
            }
        }

        /// <summary>
        /// Loads the picked image into the preview and fills the effect name with the file name
        /// minus its extension, so fire.gif gives fire; an empty text changes nothing.
        /// </summary>
        void FileSelector_OnTextChanged(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                this.AnimatedControl.AnimatedBitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(text);
                this.EffectName.Text = System.IO.Path.GetFileNameWithoutExtension(text);
            }
        }

        /// <summary>
        /// Only the scene type needs the six extra corner coordinates, so the settings area grows
        /// to 230 to show them and shrinks back to 100 for every other type.
        /// </summary>
        void EffectTypesBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string sel = this.EffectTypesBox.SelectedValue as string;
            if (sel == VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Scene"))
            {
                this.SceneSettings.Visibility = Visibility.Visible;
                this.SettingsCanvas.Height = 230;
            }
            else
            {
                this.SceneSettings.Visibility = Visibility.Collapsed;
                this.SettingsCanvas.Height = 100;
            }
        }

        /// <summary>
        /// Turns a localized name back into the engine enum by comparing it with the same resource
        /// strings used to fill the list; a string that matches none of them, null included, yields
        /// default(EffectType).
        /// </summary>
        private EffectType GetTypeByString(string type)
        {
            if (type == VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Animation"))
                return EffectType.EFFECT_ANIMATION;
            else if (type == VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Pendant"))
                return EffectType.EFFECT_PENDANT;
            else if (type == VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Background"))
                return EffectType.EFFECT_BACKGROUND;
            else if (type == VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Scene"))
                return EffectType.EFFECT_SCENE;
            else if (type == VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Border"))
                return EffectType.EFFECT_BORDER;
            else if (type == VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.Distortion"))
                return EffectType.EFFECT_DISTORTION;
            return default(EffectType);
        }

        /// <summary>
        /// Subfolder under ApplicationSettings.EffectFolder for each type; an unlisted value gives
        /// an empty name, so GenerateUniqueName then uses the effect folder itself.
        /// </summary>
        private string GetEffectFolderName(EditingEngineLib.EffectType type)
        {
            switch (type)
            {
                case EffectType.EFFECT_ANIMATION:
                    return "Animation";
                case EffectType.EFFECT_BACKGROUND:
                    return "Background";
                case EffectType.EFFECT_PENDANT:
                    return "Pendant";
                case EffectType.EFFECT_SCENE:
                    return "Scene";
                case EffectType.EFFECT_BORDER:
                    return "Border";
                case EffectType.EFFECT_DISTORTION:
                    return "Distortion";
                default:
                    return string.Empty;
                    
            }
        }

        /// <summary>
        /// Returns a full .efc path that does not exist yet and creates the type's folder on the
        /// way. An empty name becomes 001. Taken names get a counter appended: for Fire it tries
        /// Fire.efc, then Fire1.efc, Fire2.efc and so on until a free name is found.
        /// </summary>
        private string GenerateUniqueName(string name)
        {
            string fullname = name;
            if (string.IsNullOrEmpty(fullname))
                fullname = "001";

            // The folder follows the type selected right now, so a type must already be selected
            // when this runs.
            string folder = ApplicationSettings.EffectFolder + @"\" + GetEffectFolderName(GetTypeByString(this.EffectTypesBox.SelectedItem as string));
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            folder += @"\";
            string effectFullName = folder + fullname + ".efc";

            int i = 1;
            while (File.Exists(effectFullName))
            {
                effectFullName = folder + fullname + i.ToString() + ".efc";
                i++;
            }

            return effectFullName;
        }

        /// <summary>
        /// True when the text is a whole number that int.Parse reads, so it is neither empty nor
        /// out of range.
        /// </summary>
        private static bool IsInteger(string text)
        {
            int value;
            return int.TryParse(text, out value);
        }

        /// <summary>
        /// Checks the inputs, writes the effect and registers it. The top-left coordinates are
        /// required for every type, the other four corners only for scenes and the algorithm number
        /// only for distortion. Any missing or non-integer value shows a warning and leaves the
        /// dialog open.
        /// </summary>
        private void OnOK(object sender, RoutedEventArgs e)
        {
            EffectType type = GetTypeByString(EffectTypesBox.SelectedItem.ToString());
            if (string.IsNullOrEmpty(FileSelector.FileName) || string.IsNullOrEmpty(EffectName.Text)
                || !IsInteger(LeftTopX.Text) || !IsInteger(LeftTopY.Text)
                || (type == EffectType.EFFECT_SCENE && (!IsInteger(RightTopX.Text)
                    || !IsInteger(RightTopY.Text) || !IsInteger(RightBottomX.Text)
                    || !IsInteger(RightBottomY.Text) || !IsInteger(LeftBottomX.Text)
                    || !IsInteger(LeftBottomY.Text)))
                || (type == EffectType.EFFECT_DISTORTION && !IsInteger(Distortion.Text)))
            {
                Windows.MessageBox.Show(VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.AppName"), VirtualCamera.Resources.CaptureStrings.GetString("CaptureUI.CreateEffectWarning"));
                return;
            }

            // The path is built only after validation passes, because building it creates the type
            // folder on disk.
            string fullpath = GenerateUniqueName(EffectName.Text);
            IEffectCreator creator = new EffectCreatorClass();
            if (creator != null)
            {
                if (type == EffectType.EFFECT_SCENE)
                {
                    // For a scene, the four corners go into the scene object in the order
                    // top-left, top-right, bottom-right, bottom-left, and that object is passed
                    // along with the top-left offset.
                    Scenes scene = new ScenesClass();
                    tagPOINT localTopLeft = new tagPOINT();
                    localTopLeft.x = int.Parse(LeftTopX.Text);
                    localTopLeft.y = int.Parse(LeftTopY.Text);

                    tagPOINT localTopRight = new tagPOINT();
                    localTopRight.x = int.Parse(RightTopX.Text);
                    localTopRight.y = int.Parse(RightTopY.Text);

                    tagPOINT localBottomRight = new tagPOINT();
                    localBottomRight.x = int.Parse(RightBottomX.Text);
                    localBottomRight.y = int.Parse(RightBottomY.Text);

                    tagPOINT localBottomLeft = new tagPOINT();
                    localBottomLeft.x = int.Parse(LeftBottomX.Text);
                    localBottomLeft.y = int.Parse(LeftBottomY.Text);

                    ((IScenes)scene).AddScene(localTopLeft, localTopRight, localBottomRight, localBottomLeft);

                    creator.CreateEffect(type, FileSelector.FileName, fullpath,
                        int.Parse(LeftTopX.Text), int.Parse(LeftTopY.Text), scene);
                }
                else if (type == EffectType.EFFECT_DISTORTION)
                {
                    // The distortion number is cast straight to EffectAlgorithm, so it must be a
                    // value the engine defines; the top-left fields are validated but not passed
                    // here.
                    creator.CreateDisEffect(FileSelector.FileName, fullpath, (EffectAlgorithm)int.Parse(Distortion.Text));
                }
                else
                {
                    // The remaining types carry only the top-left position and no scene object.
                    creator.CreateEffect(type, FileSelector.FileName, fullpath,
                        int.Parse(LeftTopX.Text), int.Parse(LeftTopY.Text), null);
                }

                // Adds the new file to the effects asset manager.
                EffectsViewModel.EffectAssetManager.AddEffect(fullpath);
            }

            // Removing a newly built delegate works because delegates with the same target and
            // method compare equal; after this, picking a file no longer reaches this closed
            // dialog.
            this.FileSelector.OnTextChanged -= new FileSelector.OnTextChangedEvent(FileSelector_OnTextChanged);
            this.Close();
        }
    }
}
