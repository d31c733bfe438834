/*
 * Holds one track's title, both file paths and keyword list for XML storage.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace MaestroLibrary
{
    public class Entry
    {
        public string Title { get; set; }
        public string AbsolutePath { get; set; }
        public string RelativePath { get; set; }

        [XmlArray]
        public ObservableCollection<string> Keywords { get; set; }

        public Entry()
        {
            // Starts empty so callers can add keywords without a null check.
            Keywords = new ObservableCollection<string>();
        }
    }
}
