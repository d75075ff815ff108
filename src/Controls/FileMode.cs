/*
 * What the browse button of a FileSelector asks for: a file to open or a folder. It stays in
 * VirtualCamera.Controls, where it does not hide System.IO.FileMode from the rest of the program.
 */
namespace VirtualCamera.Controls
{
    public enum FileMode
    {
        FileOpen,
        FolderSelect
    }
}
