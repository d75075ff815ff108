/*
 * A page of the settings dialog: Load reads its values from ApplicationSettings, and Save writes
 * them back when the dialog saves every page.
 */
namespace VirtualCamera
{
    public interface IAppSettings
    {
        void Load();
        void Save();
    }
}
