using System.Windows;

namespace MaestroLibrary
{
    /// <summary>
    /// Interaction logic for LibraryEditor.xaml
    /// </summary>
    public partial class LibraryEditor : Window
    {
        /// <summary>
        /// Hands on the explorer's AddToPlaylist with the same entry.
        /// </summary>
        public event LibraryExplorer.LibraryEntryEvent AddSongFromLibrary;

        /// <summary>
        /// Hands on the explorer's PlaySongInHost with the same entry.
        /// </summary>
        public event LibraryExplorer.LibraryEntryEvent PlaySongInHost;

        public LibraryEditor()
        {
            InitializeComponent();
            libraryExplorer.AddToPlaylist += libraryExplorer_AddToPlaylist;
            libraryExplorer.PlaySongInHost += libraryExplorer_PlaySongInHost;
        }

        private void libraryExplorer_AddToPlaylist(Entry song)
        {
            if (AddSongFromLibrary != null)
            {
                AddSongFromLibrary(song);
            }
        }

        private void libraryExplorer_PlaySongInHost(Entry song)
        {
            if (PlaySongInHost != null)
            {
                PlaySongInHost(song);
            }
        }
    }
}
