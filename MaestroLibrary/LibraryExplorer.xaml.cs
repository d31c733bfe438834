/*
 * A WPF control for managing the shared Library.Instance music library. Its grid is bound to that
 * library's MusicLibrary collection. Buttons load, save and merge library files chosen in dialogs,
 * add songs one at a time or by scanning a folder, and change the selected entry's paths and
 * keywords. It does not act on the playlist or on playback itself: the selected Entry is passed to
 * the AddToPlaylist or PlaySongInHost event for the parent to handle. Every action on a single
 * entry first checks that the grid's selected item is an Entry, and otherwise does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using System.IO;

namespace MaestroLibrary
{
    /// <summary>
    /// Interaction logic for LibraryExplorer.xaml
    /// </summary>
    public partial class LibraryExplorer
    {

        /// <summary>
        /// Shows or hides the play-in-host button. False sets Hidden rather than Collapsed, so the
        /// button keeps its place in the layout. The getter is true only for Visible, so a button
        /// collapsed elsewhere also reads as false.
        /// </summary>
        public bool EnablePlayInHost
        {
            get
            {
                return (playSongInHost.Visibility == Visibility.Visible);
            }
            set
            {
                playSongInHost.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Used to indicate that a particular Entry's details have been requested
        /// to be added to playlist
        /// </summary>
        /// <param name="song">
        /// The entry object which indicates the user's desired location for the
        /// entry
        /// </param>
        public delegate void LibraryEntryEvent(Entry song);

        /// <summary>
        /// Used to add known library song to playlist
        /// </summary>
        public event LibraryEntryEvent AddToPlaylist;

        /// <summary>
        /// If set visible, indicates to parent that a particular Entry's details have been requested
        /// to be played in the host
        /// </summary>
        /// <param name="song">
        /// The entry object which indicates the user's desired location for the
        /// entry
        /// </param>
        public event LibraryEntryEvent PlaySongInHost;

        public LibraryExplorer()
        {
            InitializeComponent();
            // The grid is bound to the collection object that exists at construction. Any code
            // that replaces that object must bind the grid again, as the load handler does.
            entryCollectionDataGrid.ItemsSource = Library.Instance.MusicLibrary;
        }

        private void loadLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Load Maestro library file";
            ofd.Multiselect = false;
            ofd.Filter = "Maestro Library|*.msl";
            ofd.CheckPathExists = true;
            ofd.CheckFileExists = true;
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    Library.Instance.LoadLibrary(ofd.FileName);
                }
                catch (InvalidOperationException ex)
                {
                    // A file that is not a library leaves the library in memory as it was.
                    MessageBox.Show("Library failed - " + ex.Message);
                    // Returning here leaves the grid bound to the collection it already shows.
                    // Only InvalidOperationException is caught, so any other exception from
                    // loading leaves this handler.
                    return;
                }
                // Loading replaces the library's collection, so the grid is pointed at the new one.
                entryCollectionDataGrid.ItemsSource = Library.Instance.MusicLibrary;
            }
        }

        private void saveLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Save Maestro library file";
            sfd.AddExtension = true;
            // With AddExtension set, a name typed without an extension gets this one added, so
            // "rock" is saved as "rock.msl".
            sfd.DefaultExt = "msl";
            sfd.Filter = "Maestro Library|*.msl";
            sfd.OverwritePrompt = true;
            if (sfd.ShowDialog() == true)
            {
                // Writes whatever the bound library holds at that moment to the chosen path.
                Library.Instance.SaveLibrary(sfd.FileName);
            }
        }

        private void mergeLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Load Maestro library file";
            ofd.Multiselect = false;
            ofd.Filter = "Maestro Library|*.msl";
            ofd.CheckPathExists = true;
            ofd.CheckFileExists = true;
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    // Unlike the load handler, no rebinding follows. The grid keeps the collection
                    // object it was given before the merge.
                    Library.Instance.MergeLibrary(ofd.FileName);
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show("Library failed - " + ex.Message);
                }
            }
        }

        private void addSongLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            // No filter is set, so any single file can be picked. The folder scan, by contrast,
            // takes only three extensions.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.Title = "Select song to add to playlist";
            if (ofd.ShowDialog() == true)
            {
                Library.Instance.AddSong(ofd.FileName);
            }
        }

        private void removeSongLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((entryCollectionDataGrid.SelectedItem != null) && (entryCollectionDataGrid.SelectedItem is Entry))
            {
                // Removes the selected entry straight from the collection the grid is bound to.
                Library.Instance.MusicLibrary.Remove(entryCollectionDataGrid.SelectedItem as Entry);
            }
        }

        private void relinkSongBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((entryCollectionDataGrid.SelectedItem != null) && (entryCollectionDataGrid.SelectedItem is Entry))
            {
                OpenFileDialog ofd = new OpenFileDialog();
                // The dialog opens with the entry's stored relative path as its file name, so the
                // user starts from the old location.
                ofd.FileName = (entryCollectionDataGrid.SelectedItem as Entry).RelativePath;
                ofd.Multiselect = false;
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                ofd.Title = "Select song location";
                if (ofd.ShowDialog() == true)
                {
                    Uri uri = new Uri(ofd.FileName);
                    uri = Library.ExecutingDirectory.MakeRelativeUri(uri);
                    (entryCollectionDataGrid.SelectedItem as Entry).AbsolutePath = ofd.FileName;
                    (entryCollectionDataGrid.SelectedItem as Entry).RelativePath = uri.ToString();
                    // Entry raises no change notice, so the rows are drawn again to show the new
                    // paths.
                    entryCollectionDataGrid.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
                    // The commit above ends any row edit still open. WPF throws if Items.Refresh
                    // is called during an edit transaction.
                    entryCollectionDataGrid.Items.Refresh();
                }
            }
        }

        private void addSongPlaylistBtn_Click(object sender, RoutedEventArgs e)
        {
            // If nothing is subscribed to AddToPlaylist, the click does nothing, even when a song
            // is selected.
            if (
                (AddToPlaylist != null) &&
                (entryCollectionDataGrid.SelectedItem != null) &&
                (entryCollectionDataGrid.SelectedItem is Entry)
               )
            {
                AddToPlaylist(entryCollectionDataGrid.SelectedItem as Entry);
            }
        }

        private void addKeywordBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((entryCollectionDataGrid.SelectedItem != null) && (entryCollectionDataGrid.SelectedItem is Entry) && (!String.IsNullOrEmpty(keywordText.Text)))
            {
                (entryCollectionDataGrid.SelectedItem as Entry).Keywords.Add(keywordText.Text);
            }
            // This runs on every click, whether or not the guard let a keyword be added.
            keywordList.InvalidateVisual();
        }

        private void editKeywordBtn_Click(object sender, RoutedEventArgs e)
        {
            // An edit is the selected keyword being removed and the typed text added. An empty
            // text box blocks both steps, so a keyword can't be edited into an empty string.
            if ((entryCollectionDataGrid.SelectedItem != null) &&
                (entryCollectionDataGrid.SelectedItem is Entry) &&
                (keywordList.SelectedItem != null) &&
                (!String.IsNullOrEmpty(keywordText.Text))
                )
            {
                (entryCollectionDataGrid.SelectedItem as Entry).Keywords.Remove(keywordList.SelectedItem as string);
                (entryCollectionDataGrid.SelectedItem as Entry).Keywords.Add(keywordText.Text);
            }
            keywordList.InvalidateVisual();
        }

        private void removeKeywordBtn_Click(object sender, RoutedEventArgs e)
        {
            // Removal needs no typed text, only a selected entry and a selected keyword.
            if ((entryCollectionDataGrid.SelectedItem != null) &&
                (entryCollectionDataGrid.SelectedItem is Entry) &&
                (keywordList.SelectedItem != null)
                )
            {
                (entryCollectionDataGrid.SelectedItem as Entry).Keywords.Remove(keywordList.SelectedItem as string);
            }
            keywordList.InvalidateVisual();
        }

        private void playSongInHost_Click(object sender, RoutedEventArgs e)
        {
            if (
                (PlaySongInHost != null) &&
                (entryCollectionDataGrid.SelectedItem != null) &&
                (entryCollectionDataGrid.SelectedItem is Entry)
               )
            {
                PlaySongInHost(entryCollectionDataGrid.SelectedItem as Entry);
            }
        }

        private void addDirectory_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // Hiding the new-folder button limits the choice to folders that already exist.
            fbd.ShowNewFolderButton = false;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DirectoryInfo di = new DirectoryInfo(fbd.SelectedPath);
                // Each extension is its own full pass over the folder tree, so the tree is walked
                // three times. Songs are added in the order mp3, then wav, then wma.
                ProcessDirectoryForFileType(di, "*.mp3");
                ProcessDirectoryForFileType(di, "*.wav");
                ProcessDirectoryForFileType(di, "*.wma");
            }
        }

        private void ProcessDirectoryForFileType(DirectoryInfo dir, string fileType)
        {
            // Every subfolder is searched, hidden ones too; a subfolder that cannot be read is
            // skipped and the rest of the pass goes on.
            EnumerationOptions options = new EnumerationOptions();
            options.RecurseSubdirectories = true;
            options.IgnoreInaccessible = true;
            // By default the enumeration skips Hidden and System files. Zero skips no attributes,
            // so system files are taken as well as hidden ones.
            options.AttributesToSkip = 0;
            // The whole matching file list is gathered before any song is added. Each file is then
            // handed to AddSong by its full path.
            FileInfo[] files = dir.GetFiles(fileType, options);
            foreach (FileInfo file in files)
            {
                Library.Instance.AddSong(file.FullName);
            }
        }
    }

}
