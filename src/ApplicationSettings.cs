/*
 * Holds the application's configuration as a lazily created singleton that is read from and
 * written to an XML file in the roaming application-data folder. Every instance property reads and
 * writes a static field, so all instances and the XmlSerializer share one set of values, and
 * deserializing in Load overwrites those statics through the public read/write properties.
 * Instance tries Load first and falls back to the private constructor, which builds and creates
 * the per-user photo, video, animation and favorite-effect folders. It then fills default hot keys
 * when none exist. Hot keys are stored as single long values that GenerateHotKey packs and
 * ParseHotKeyCommand unpacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using VirtualCamera.Windows;
using WindowsFormsKeys = System.Windows.Forms.Keys;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// Defines the folder structure configuration for the Capture application.
    /// Always use this class to get access to the directories used by the application.
    /// Do not call save() unless you really need to, as it will write to disk even if nothing has been modified.
    /// </summary>
    [Serializable]
    public class ApplicationSettings
    {
        /// <summary>
        /// Set once by Instance and returned on every later access; Save serializes this object.
        /// </summary>
        private static ApplicationSettings _instance;
        /// <summary>
        /// Packed hot-key values in the layout described at GenerateHotKey; null until the
        /// constructor, InitHotKeys or a loaded file supplies a list.
        /// </summary>
        private static List<long> _hotKeys;
		
		//config info
		private static int _settingsVersion = 1;

        // Folder name constants
        private static String _appFolderName = "VirtualCamera";
        private static String _userFolderName = "Users";
        private static String _defaultUserName = "Default";
        private static String _photoFolderName = "MyPhoto";
        private static String _videoFolderName = "MyVideos";
        private static String _animationFolderName = "MyAnimation";
        private static String _appCacheFolderName = "Cache";
        private static String _effectFolderName = "Effects";
        private static String _favoriteEffectFolderName = "FavoriteEffect";
        /// <summary>
        /// Empty until the constructor sets it to the default user name; it forms the user segment
        /// of every per-user folder path.
        /// </summary>
        private static String _currentUserName = string.Empty;
        private static SolidColorBrush _textBrush = null;

        internal static String FeedbackUrl = "http://feedback.example/club/t?from=ucenter";
        internal static String AdUrl = "http://localhost:25504/galleryhome/findex";

        //file path
        private static String _sysAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static String _sysTempFolder = Environment.GetEnvironmentVariable("TEMP");
        private static String _appDataFolder = String.Empty;
        private static String _appCacheFolder = String.Empty;
        private static String _photoFolder = String.Empty;
        private static String _videoFolder = String.Empty;
        private static String _customEffectFolder = String.Empty;
        private static String _favoriteEffectFolder = String.Empty;

        private static String _appCacheFileExtension = ".cache";
        private static String _appThumbnailExtension = ".thumb";

        private static String _appVersion = "1.3.5.0";

        private static bool _isAlwaysOnTop = false;
        private static bool _isOnTaskbar = true;
        private static bool _isExit = false;
        private static bool _isBootStart = true;
        private static bool _isCaptureAudio = true;
        private static String _defaultAudioDevice = String.Empty;
        private static String _defaultVideoDevice = String.Empty;

        private static bool _isShowAd = true;
        
        private static AnimationSpeed _animationSpeed = AnimationSpeed.Normal;
        private static AnimationSize _animationSize = AnimationSize.Medium;
        private static String _animationFolder = String.Empty;

        private static Color _selectedColor = Color.FromRgb(53, 52, 52);

        // Default configuration, used when no stored configuration is found on disk.
        private ApplicationSettings()
        {
            // An exception in any step skips the remaining steps, leaving later paths empty and
            // _hotKeys null. Instance still ends up calling InitHotKeys, because its check treats
            // a null list like an empty one.
            try
            {
                string userHome = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Every per-user folder has the form <Personal>\<this subfolder>\Default\<name>,
                // for example ...\Default\MyVideos. Directory.CreateDirectory creates any missing
                // parents and does nothing for folders that already exist.
                userHome = userHome + @"\梦幻虚拟视频";

                // Set to default UserName
                _currentUserName = _defaultUserName;

                _videoFolder = String.Format(CultureInfo.CurrentCulture,
                    "{0}\\{1}\\{2}",
                    userHome,
                    _currentUserName,
                    _videoFolderName);

                // Rebinds the effect folder name to <current directory>\Effects. Path.GetFileName
                // keeps only the last segment, so running this line again yields the same path as
                // long as the working directory has not changed.
                _effectFolderName = Environment.CurrentDirectory + @"\" + Path.GetFileName(_effectFolderName);

                Directory.CreateDirectory(_videoFolder);

                _photoFolder = String.Format(CultureInfo.CurrentCulture,
                    "{0}\\{1}\\{2}",
                    userHome,
                    _currentUserName,
                    _photoFolderName);

                Directory.CreateDirectory(_photoFolder);

                _animationFolder = String.Format(CultureInfo.CurrentCulture,
                    "{0}\\{1}\\{2}",
                    userHome,
                    _currentUserName,
                    _animationFolderName);

                Directory.CreateDirectory(_animationFolder);

                _favoriteEffectFolder = String.Format(CultureInfo.CurrentCulture,
                    "{0}\\{1}\\{2}",
                    userHome,
                    _currentUserName,
                    _favoriteEffectFolderName);

                Directory.CreateDirectory(_favoriteEffectFolder);

                // Creating the cache folder also creates AppDataFolder above it, which Save needs
                // to exist before it can open its file.
                Directory.CreateDirectory(AppCacheFolder);

                _hotKeys = new List<long>();

            }
            catch (Exception ex)
            {
                // Consider UI notification if this fails. Right now just ignoring it
            }
        }

        /// <summary>
        /// Gets <see cref="ApplicationSettings"/> singleton instance. This will either be the instance obtained from disk
        /// or a default constructorized version from <see cref="ApplicationSettings.ApplicationSettings()"/>.
        /// </summary>
        public static ApplicationSettings Instance
        {
            get
            {
                // The first access decides the source: a deserialized file when Load succeeds,
                // otherwise the defaults built by the private constructor.
                if (_instance == null)
                {
                    ApplicationSettings load = Load();
                    if (load == null)
                    {
                        // None found. Create new one
                        _instance = new ApplicationSettings();
                    }
                    else
                    {
                        // Found one
                        _instance = load;
                    }

                    // A loaded file without hot keys, or a fresh default instance whose list is
                    // empty, gets the six default Alt-key bindings from InitHotKeys.
                    if (_instance.HotKeys == null || _instance.HotKeys.Count == 0)
                    {
                        InitHotKeys();
                    }
                }

                return _instance;
            }
        }

        public static int SettingVersion
        {
            get { return ApplicationSettings._settingsVersion; }
        }

        /// <summary>
        /// Cache folder where application state is stored
        /// </summary>
        public static String AppDataFolder
        {
            get
            {
                // Built once from the roaming ApplicationData folder plus the app folder name and
                // then cached; an empty string means not yet computed.
                if (String.IsNullOrEmpty(ApplicationSettings._appDataFolder))
                {
                    // Application data folder, always location item   
                    ApplicationSettings._appDataFolder = String.Format(CultureInfo.CurrentCulture,
                                                            "{0}\\{1}", 
                                                            _sysAppDataFolder,
                                                            _appFolderName);
                }

                return ApplicationSettings._appDataFolder;
            }
        }

        /// <summary>
        /// Gets application cache folder where files are stored such as thumbnails
        /// </summary>
        public static String AppCacheFolder
        {
            get
            {
                if (String.IsNullOrEmpty(ApplicationSettings._appCacheFolder))
                {
                    // Sits one level below AppDataFolder, in its Cache subfolder, and is cached
                    // after the first call in the same way.
                    ApplicationSettings._appCacheFolder = String.Format(CultureInfo.CurrentCulture,
                                                            "{0}\\{1}\\{2}", 
                                                            _sysAppDataFolder,
                                                            _appFolderName,
                                                            _appCacheFolderName);
                }

                return ApplicationSettings._appCacheFolder;
            }
        }

        /// <summary>
        /// Gets user folder base name
        /// </summary>
        public static String UserFolderName
        {
            get { return _userFolderName; }
        }

        /// <summary>
        /// Gets default user folder name
        /// </summary>
        public static String DefaultUserFolderName
        {
            get { return _defaultUserName; }
        }
        
        public static String EffectFolder
        {
            get { return _effectFolderName; }
        }

        public static String CacheExtension
        {
            get { return _appCacheFileExtension; }
        }

        public static String ThumbnailExtension
        {
            get { return _appThumbnailExtension; }
        }
        
        /// <summary>
        /// Gets the version
        /// </summary>
        public static String AppVersion
        {
            get { return ApplicationSettings._appVersion; }
        }

        public bool IsAlwaysOnTop
        {
            set
            {
                _isAlwaysOnTop = value;
            }
            get
            {
                return _isAlwaysOnTop;
            }
        }

        public bool IsShowAd
        {
            set
            {
                _isShowAd = value;
            }
            get
            {
                return _isShowAd;
            }
        }

        public bool IsOnTaskbar
        {
            set
            {
                _isOnTaskbar = value;
            }
            get
            {
                return _isOnTaskbar;
            }
        }

        public SolidColorBrush TextBrush
        {
            get
            {
                if (_textBrush == null)
                {
                    // Looked up once through Application.Current and cached, so a running
                    // Application is required. FindResource throws when the key is absent. If the
                    // resource is not a SolidColorBrush, the as-cast yields null and the lookup is
                    // repeated on the next call.
                    _textBrush = Application.Current.FindResource("TextColor") as SolidColorBrush;
                }

                return _textBrush;
            }
        }

		public bool IsExit
		{
			set
            {
                _isExit = value;
			}
			get
			{
				return _isExit;
			}
		}

        public bool IsBootStart
        {
            set
            {
                _isBootStart = value;
            }
            get
            {
                return _isBootStart;
            }
        }

        public bool IsCaptureAudio
        {
            get { return _isCaptureAudio; }
            set { _isCaptureAudio = value; }
        }

        public String DefaultAudioDevice
        {
            get { return _defaultAudioDevice; }
            set { _defaultAudioDevice = value; }
        }

        public String DefaultVideoDevice
        {
            get { return _defaultVideoDevice; }
            set { _defaultVideoDevice = value; }
        }

        public String PhotoFolder
        {
            get { return _photoFolder; }
            set { _photoFolder = value; }
        }

        public String VideoFolder
        {
            get { return _videoFolder; }
            set { _videoFolder = value; }
        }

        public String AnimationFolder
        {
            get { return _animationFolder; }
            set { _animationFolder = value; }
        }

        public AnimationSpeed AnimationSpeed
        {
            get { return _animationSpeed; }
            set { _animationSpeed = value; }
        }

        public AnimationSize AnimationSize
        {
            get { return _animationSize; }
            set { _animationSize = value; }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set { _selectedColor = value; }
        }

        public List<long> HotKeys
        {
            // Reads and writes the shared static list, so XmlSerializer round-trips hot keys
            // through this property, and assigning it replaces the list that InitHotKeys fills.
            get { return _hotKeys; }
            set { _hotKeys = value; }
        }

        public static void InitHotKeys()
        {
            // Resets the list to exactly six entries, one per command, each with the Alt modifier;
            // any bindings already in the list are discarded.
            if (_hotKeys == null)
            {
                _hotKeys = new List<long>();
            }
            _hotKeys.Clear();

            _hotKeys.Add(GenerateHotKey(HotKeyCommand.Play, HotKey.ModifiedKeys.MOD_ALT, WindowsFormsKeys.P));
            _hotKeys.Add(GenerateHotKey(HotKeyCommand.Stop, HotKey.ModifiedKeys.MOD_ALT, WindowsFormsKeys.S));
            _hotKeys.Add(GenerateHotKey(HotKeyCommand.Snap, HotKey.ModifiedKeys.MOD_ALT, WindowsFormsKeys.N));
            _hotKeys.Add(GenerateHotKey(HotKeyCommand.Recording, HotKey.ModifiedKeys.MOD_ALT, WindowsFormsKeys.R));
            _hotKeys.Add(GenerateHotKey(HotKeyCommand.Expand, HotKey.ModifiedKeys.MOD_ALT, WindowsFormsKeys.C));
            _hotKeys.Add(GenerateHotKey(HotKeyCommand.CreateAnimation, HotKey.ModifiedKeys.MOD_ALT, WindowsFormsKeys.E));
        }

        public static void ParseHotKeyCommand(long value, ref HotKeyCommand command, ref HotKey.ModifiedKeys modifiedKey, ref WindowsFormsKeys key)
        {
            // Reverses GenerateHotKey by decimal positions. With command 2, modifier 1 and key 80,
            // the value 21080 gives 21080 / 10000 = 2, then (21080 - 20000) / 1000 = 1, then 21080
            // - 20000 - 1000 = 80.
            command = (HotKeyCommand)(value / 10000);
            modifiedKey = (HotKey.ModifiedKeys)((value - (int)command * 10000L) / 1000);
            key = (WindowsFormsKeys)(value - (int)command * 10000L - (int)modifiedKey * 1000L);
        }

        public static long GenerateHotKey(HotKeyCommand command, HotKey.ModifiedKeys modifiedKey, WindowsFormsKeys key)
        {
            // Packs the parts into decimal fields: the key in the last three digits, the modifier
            // in the thousands digit and the command from ten thousand upward. A value only
            // round-trips through ParseHotKeyCommand when the key value is below 1000 and the
            // modifier value below 10, since larger values spill into the neighbouring field.
            return (int)command * 10000L + (int)modifiedKey * 1000L + (int)key;
        }

        public static string ConvertKeyToString(WindowsFormsKeys key)
        {
            // Digit-row and numeric-keypad keys map to the same digit, and the listed OEM keys map
            // to fixed punctuation characters.
            switch (key)
            {
                case WindowsFormsKeys.D0:
                case WindowsFormsKeys.NumPad0:
                    return "0";
                case WindowsFormsKeys.D1:
                case WindowsFormsKeys.NumPad1:
                    return "1";
                case WindowsFormsKeys.D2:
                case WindowsFormsKeys.NumPad2:
                    return "2";
                case WindowsFormsKeys.D3:
                case WindowsFormsKeys.NumPad3:
                    return "3";
                case WindowsFormsKeys.D4:
                case WindowsFormsKeys.NumPad4:
                    return "4";
                case WindowsFormsKeys.D5:
                case WindowsFormsKeys.NumPad5:
                    return "5";
                case WindowsFormsKeys.D6:
                case WindowsFormsKeys.NumPad6:
                    return "6";
                case WindowsFormsKeys.D7:
                case WindowsFormsKeys.NumPad7:
                    return "7";
                case WindowsFormsKeys.D8:
                case WindowsFormsKeys.NumPad8:
                    return "8";
                case WindowsFormsKeys.D9:
                case WindowsFormsKeys.NumPad9:
                    return "9";
                case WindowsFormsKeys.Oem1:
                    return ";";
                case WindowsFormsKeys.Oemplus:
                    return "=";
                case WindowsFormsKeys.Oemcomma:
                    return ",";
                case WindowsFormsKeys.OemMinus:
                    return "-";
                case WindowsFormsKeys.OemQuestion:
                    return "/";
                case WindowsFormsKeys.OemPeriod:
                    return ".";
                case WindowsFormsKeys.Oemtilde:
                    return "~";
                case WindowsFormsKeys.OemOpenBrackets:
                    return "[";
                case WindowsFormsKeys.OemCloseBrackets:
                    return "]";
                case WindowsFormsKeys.OemQuotes:
                    return "'";
                case WindowsFormsKeys.Oem5:
                case WindowsFormsKeys.OemBackslash:
                    return "\\";
                // Any other key falls back to its enum name, for example Keys.F5 gives F5.
                default:
                    return key.ToString();
            }
        }
		
        public static ApplicationSettings Load()
        {
            Stream reader = null;
            try
            {
                // Any failure, such as a missing file or XML that does not deserialize into this
                // type, is swallowed and reported as null, which makes Instance use defaults. The
                // finally block closes the stream on both paths.
                XmlSerializer s = new XmlSerializer(typeof(ApplicationSettings));
                reader = new FileStream(ApplicationSettings.AppDataFolder + @"\VirtualCameraConfig.xml", FileMode.Open, FileAccess.Read, FileShare.Read);
                XmlTextReader r = new XmlTextReader(reader);
                // With no resolver, the reader does not fetch external resources such as DTDs or
                // entities referenced from the file.
                r.XmlResolver = null;
                ApplicationSettings result = s.Deserialize(r) as ApplicationSettings;
                return result;
            }
		    catch(Exception e)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
			return null;
        }

        public void Save()
        {
            // Writes the singleton rather than this instance, though both expose the same static
            // values. FileMode.Create replaces any existing file. If AppDataFolder does not exist,
            // FileStream throws and the exception reaches the caller.
            XmlSerializer s = new XmlSerializer(typeof(ApplicationSettings));
            Stream writer = new FileStream(ApplicationSettings.AppDataFolder + @"\VirtualCameraConfig.xml", FileMode.Create, FileAccess.Write, FileShare.Read);
            s.Serialize(writer, _instance);
            writer.Close();
        }

        public static Size GetRealAnimationSize(AnimationSize size)
        {
            // Each named size is close to 16:9 (150 x 84, 200 x 112, 320 x 180); an unrecognized
            // value yields an empty 0 x 0 size.
            switch (size)
            {
                case AnimationSize.Small:
                    return new Size(150, 84);
                case AnimationSize.Medium:
                    return new Size(200, 112);
                case AnimationSize.Large:
                    return new Size(320, 180);
                default:
                    return new Size(0, 0);
            }
        }

        public static int GetRealAnimationInterval(AnimationSpeed speed)
        {
            // Slower speeds map to larger values: Slow 30, Normal 10, and Fast or any unrecognized
            // value 0.
            switch (speed)
            {
                case AnimationSpeed.Slow:
                    return 30;
                case AnimationSpeed.Normal:
                    return 10;
                case AnimationSpeed.Fast:
                    return 0;
                default:
                    return 0;
            }
        }
    }
}
