// Stand-in for the Windows Shell32 COM library, which exists only on Windows: the calls that Fsound
// makes. The details text of an item carries its duration, read with TagLibSharp.
namespace Shell32
{
    public class ShellClass
    {
        public Folder NameSpace(object dir)
        {
            return new Folder((string)dir);
        }
    }

    public class Folder
    {
        private readonly string path;

        public Folder(string path)
        {
            this.path = path;
        }

        public FolderItem ParseName(string name)
        {
            return new FolderItem(System.IO.Path.Combine(path, name));
        }

        /// <summary>
        /// Column -1 is the info tip of the item, which names its length as hh:mm:ss.
        /// </summary>
        public string GetDetailsOf(object item, int column)
        {
            // A file that can't be read as audio has no length in its details, as on Windows.
            try
            {
                using (TagLib.File file = TagLib.File.Create(((FolderItem)item).Path))
                {
                    return "Length: " + file.Properties.Duration.ToString(@"hh\:mm\:ss");
                }
            }
            catch (TagLib.CorruptFileException)
            {
                return "";
            }
        }
    }

    public class FolderItem
    {
        public FolderItem(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
