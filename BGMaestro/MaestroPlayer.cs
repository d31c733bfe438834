/*
 * Drives the player window. The playlist list box, the search results and the library editor each
 * hand Entry objects to LoadSongFromEntry, which opens them in the shared MaestroConductor; the
 * play, stop and skip buttons then start or stop it. Three flags tie the handlers together: loaded
 * records whether a song has been opened, playing mirrors whether Play was last requested, and
 * isSeeking marks a press on the position slider. While playing, a timer copies the player's
 * position into the slider, and the conductor's MediaUpdate sets the title and slider range each
 * time media opens. Playlists are saved to and loaded from XML files of Entry paths.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Xml;
using System.IO;

using MaestroLibrary;

namespace BGMaestro
{
    /// <summary>
    /// Interaction logic for MaestroPlayer.xaml
    /// </summary>
    public partial class MaestroPlayer : Window
    {
        /// <summary>
        /// Step used by the fast-forward and rewind buttons.
        /// </summary>
        private readonly TimeSpan fiveSeconds = new TimeSpan(0, 0, 5);

        private MaestroConductor maestro = new MaestroConductor();
        private DispatcherTimer positionTimer;
        /// <summary>
        /// True after Play is called through this window and false after pause, stop or a fresh
        /// load; the play toggle reads it to choose between Play and Pause.
        /// </summary>
        private bool playing;
        /// <summary>
        /// Set from LoadSongFromEntry's result; while false, the play toggle first loads the
        /// selected playlist row and slider moves do not seek.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// True between a left press and release on the position slider, so the timer leaves the
        /// slider alone and slider changes become seeks.
        /// </summary>
        private bool isSeeking;

        #region properties
        public double MediaPosition { get { return maestro.Position.TotalSeconds; } }
        #endregion

        #region public methods
        public MaestroPlayer()
        {
            InitializeComponent();

            // Each time media opens, the conductor reports title and duration here, so the slider
            // range follows the new song.
            maestro.MediaUpdate += UpdateDuration;

            positionTimer = new DispatcherTimer();
            positionTimer.Interval = new TimeSpan(0, 0, 0, 0, 33); // update at 30hz
            positionTimer.Tick += UpdateMediaPosition;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Slider units are seconds, so a three-minute song gives Maximum 180.
        /// </summary>
        private void UpdateDuration(object sender, MediaUpdateEventArgs e)
        {
            mediaTitle.Text = e.Title;
            mediaPositionSlider.Value = e.CurrentPosition;
            mediaPositionSlider.Maximum = e.Duration;
        }

        /// <summary>
        /// Skipped while the user holds the slider, so the thumb is not pulled away from the mouse
        /// mid-drag.
        /// </summary>
        private void UpdateMediaPosition(object sender, EventArgs e)
        {
            if (!isSeeking)
            {
                mediaPositionSlider.Value = maestro.Position.TotalSeconds;
            }
        }
        #endregion

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region menu handling
        /// <summary>
        /// Returns false and leaves the current media untouched when song is null, which includes a
        /// selected item that is not an Entry. On success it copies the volume slider onto the
        /// player and clears playing, so the next toggle press starts the new song instead of
        /// pausing it.
        /// </summary>
        private bool LoadSongFromEntry(Entry song)
        {
            bool result = false;
            if (song != null)
            {
                maestro.Open(song);
                maestro.Volume = mediaVolume.Value;
                playing = false;
                result = true;
            }
            return result;
        }
        #endregion

        #region playback
        /// <summary>
        /// On the first press with nothing loaded, selects the first playlist row if none is
        /// selected and loads it. Every press then flips between Play and Pause, starting or
        /// stopping the position timer with it.
        /// </summary>
        private void btnPlayToggle_Click(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                if(playlistStack.SelectedItem == null && playlistStack.Items.Count > 0)
                {
                    playlistStack.SelectedIndex = 0;
                }
                if (playlistStack.SelectedItem != null)
                {
                    loaded = LoadSongFromEntry(playlistStack.SelectedItem as Entry);
                }
            }
            if (!playing)
            {
                maestro.Play();
                positionTimer.Start();
                playing = true;
            }
            else
            {
                maestro.Pause();
                positionTimer.Stop();
                playing = false;
            }
        }

        private void mediaVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            maestro.Volume = mediaVolume.Value;
        }

        /// <summary>
        /// Only user drags seek: timer updates change Value while isSeeking is false, so they do
        /// not feed back into the player's position.
        /// </summary>
        private void mediaPositionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isSeeking && loaded && maestro.HasAudio)
            {
                maestro.Position = TimeSpan.FromSeconds(mediaPositionSlider.Value);
            }
        }
        #endregion

        #region playlist tab
        /// <summary>
        /// Appends one file chosen by the user to the playlist, as an Entry built by the library.
        /// </summary>
        private void addSongBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Title = "Select song to add to playlist";
            // Call ShowDialog
            if ((bool)openFileDialog.ShowDialog(this))
            {
                // Open document
                playlistStack.Items.Add(Library.Instance.CreateSong(openFileDialog.FileName));
            } 
        }

        private void removeSongBtn_Click(object sender, RoutedEventArgs e)
        {
            if (playlistStack.SelectedItem != null)
            {
                playlistStack.Items.Remove(playlistStack.SelectedItem);
            }
        }

        /// <summary>
        /// Inserting at the front shifts the old copy one place later, to SelectedIndex + 1. With
        /// items A B C and C selected at 2, C is inserted at 0 giving C A B C, and index 3 is
        /// removed, leaving C A B. The selection is then set back to the moved item.
        /// </summary>
        private void btnPlaylistTop_Click(object sender, RoutedEventArgs e)
        {
            if (playlistStack.SelectedItem != null)
            {
                object sel = playlistStack.SelectedItem;
                int index = playlistStack.SelectedIndex + 1;
                playlistStack.Items.Insert(0, playlistStack.SelectedItem);
                playlistStack.Items.RemoveAt(index);
                playlistStack.SelectedItem = sel;
            }
        }

        /// <summary>
        /// Inserting at index - 1 pushes the old copy to index + 1, which is then removed. With A B
        /// C D and D at 3, D goes in at 2 and the copy at 4 is removed, leaving A B D C.
        /// </summary>
        private void btnPlaylistUp_Click(object sender, RoutedEventArgs e)
        {
            if (playlistStack.SelectedItem != null && playlistStack.SelectedIndex > 0)
            {
                object sel = playlistStack.SelectedItem;
                int index = playlistStack.SelectedIndex;
                playlistStack.Items.Insert(index - 1, playlistStack.SelectedItem);
                playlistStack.Items.RemoveAt(index + 1);
                playlistStack.SelectedItem = sel;
            }
        }

        /// <summary>
        /// Inserting at index + 2 places the item after its lower neighbour while the old copy
        /// stays at index, which is then removed. With A B C D and B at 1, B goes in at 3 and index
        /// 1 is removed, leaving A C B D; the guard keeps index + 2 within the list.
        /// </summary>
        private void btnPlaylistDown_Click(object sender, RoutedEventArgs e)
        {
            if (playlistStack.SelectedItem != null && playlistStack.SelectedIndex < playlistStack.Items.Count - 1)
            {
                object sel = playlistStack.SelectedItem;
                int index = playlistStack.SelectedIndex;
                playlistStack.Items.Insert(index + 2, playlistStack.SelectedItem);
                playlistStack.Items.RemoveAt(index);
                playlistStack.SelectedItem = sel;
            }
        }

        /// <summary>
        /// Appending leaves the old copy at its index, so removing that index leaves the item last.
        /// </summary>
        private void btnPlaylistBottom_Click(object sender, RoutedEventArgs e)
        {
            if (playlistStack.SelectedItem != null)
            {
                object sel = playlistStack.SelectedItem;
                int index = playlistStack.SelectedIndex;
                playlistStack.Items.Add(playlistStack.SelectedItem);
                playlistStack.Items.RemoveAt(index);
                playlistStack.SelectedItem = sel;
            }
        }

        /// <summary>
        /// Writes a UTF-16 XML file with a Playlist root and one Entry element per playlist row
        /// holding its absolute path; rows that are not Entry objects are left out.
        /// </summary>
        private void btnSavePlaylist_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.CheckFileExists = false;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.AddExtension = true;
            saveFileDialog.Filter = "BGMaestro Playlist|*.bgmp|All Files|*.*";
            saveFileDialog.DefaultExt = "bgmp";
            saveFileDialog.Title = "Select filename to save playlist to";
            // Display SaveFileDialog by calling ShowDialog method 
            if ((bool)saveFileDialog.ShowDialog(this))
            {
                // Save document 
                using (XmlTextWriter tw = new XmlTextWriter(saveFileDialog.FileName, System.Text.Encoding.Unicode))
                {
                    // Each nesting level is indented by one tab, so Entry elements sit one tab
                    // under the root.
                    tw.IndentChar = '\t';
                    tw.Formatting = Formatting.Indented;
                    tw.WriteStartDocument();
                    tw.WriteStartElement("Playlist");
                    tw.Indentation = 1;

                    foreach (object item in playlistStack.Items)
                    {
                        Entry entry = item as Entry;
                        if (entry != null) 
                        { 
                            tw.WriteElementString("Entry", entry.AbsolutePath);
                            tw.Flush();
                        }
                    }

                    tw.Indentation = 0;
                    tw.WriteEndElement();
                    tw.WriteEndDocument();
                    tw.Close();
                }
            }
        }

        /// <summary>
        /// Replaces the playlist with the Entry paths from a chosen file. A file whose root is not
        /// Playlist leaves the current list unchanged, and empty Entry elements are skipped.
        /// </summary>
        private void btnLoadPlaylist_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "BGMaestro Playlist|*.bgmp|All Files|*.*";
            openFileDialog.DefaultExt = "bgmp";
            openFileDialog.Title = "Select playlist to load";
            // Display OpenFileDialog by calling ShowDialog method
            if ((bool)openFileDialog.ShowDialog(this))
            {
                // Read document
                using (XmlTextReader tr = new XmlTextReader(openFileDialog.FileName))
                {
                    // With DTDs prohibited, a file containing a DOCTYPE raises XmlException during
                    // Load and takes the error path below.
                    tr.DtdProcessing = DtdProcessing.Prohibit;
                    XmlDocument document = new XmlDocument();
                    try
                    {
                        document.Load(tr);
                    }
                    catch (XmlException ex)
                    {
                        // A file that is not well-formed XML leaves the playlist as it was.
                        MessageBox.Show("Playlist failed - " + ex.Message);
                        return;
                    }

                    // Queried from the document node, this name matches only a root element called
                    // Playlist.
                    XmlNode root = document.SelectSingleNode("Playlist");

                    if (root != null)
                    {
                        // Cleared only once the file is known to hold a playlist.
                        playlistStack.Items.Clear();
                        //load the playlist
                        XmlNodeList entries = root.SelectNodes("Entry");

                        foreach (XmlNode node in entries)
                        {
                            if (!string.IsNullOrEmpty(node.InnerText))
                            {
                                playlistStack.Items.Add(Library.Instance.CreateSong(node.InnerText));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A successful load clears playing, so the double-clicked song always starts.
        /// </summary>
        private void playlistStack_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (playlistStack.SelectedItem != null)
            {
                loaded = LoadSongFromEntry(playlistStack.SelectedItem as Entry);
            }
            if (!playing)
            {
                maestro.Play();
                positionTimer.Start();
                playing = true;
            }
        }
        #endregion

        /// <summary>
        /// Leaves loaded set, so the next toggle press plays the same song again without reloading
        /// it.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            playing = false;
            positionTimer.Stop();
            maestro.Stop();
        }

        /// <summary>
        /// Moves the selection one row up and opens that song without starting it; at the first
        /// row, or with nothing selected (index -1), nothing happens.
        /// </summary>
        private void btnSkipBack_Click(object sender, RoutedEventArgs e)
        {
            if (playlistStack.SelectedIndex > 0)
            {
                playlistStack.SelectedIndex = playlistStack.SelectedIndex - 1;
                loaded = LoadSongFromEntry(playlistStack.SelectedItem as Entry);
            }
        }

        /// <summary>
        /// With nothing selected the index is -1, so a non-empty playlist jumps to row 0; at the
        /// last row nothing happens. The new song is opened but not started.
        /// </summary>
        private void btnSkipAhead_Click(object sender, RoutedEventArgs e)
        {
            if (playlistStack.SelectedIndex < playlistStack.Items.Count - 1)
            {
                playlistStack.SelectedIndex = playlistStack.SelectedIndex + 1;
                loaded = LoadSongFromEntry(playlistStack.SelectedItem as Entry);
            }
        }

        private void AdjustPosition(TimeSpan position)
        {
            maestro.Position = position;
        }

        /// <summary>
        /// Moves five seconds on from the current position; the rewind handler below does the same
        /// backwards.
        /// </summary>
        private void btnFastForward_Click(object sender, RoutedEventArgs e)
        {
            maestro.Position = maestro.Position.Add(fiveSeconds);
        }

        private void btnRewind_Click(object sender, RoutedEventArgs e)
        {
            maestro.Position = maestro.Position.Subtract(fiveSeconds);
        }

        /// <summary>
        /// Opens a non-modal library editor whose two events let it add songs to this playlist or
        /// play them here.
        /// </summary>
        private void btnEditLibrary_Click(object sender, RoutedEventArgs e)
        {
            LibraryEditor editor = new LibraryEditor();
            editor.AddSongFromLibrary += editor_AddSongFromLibrary;
            editor.PlaySongInHost += editor_PlaySongInHost;
            editor.Show();
        }

        /// <summary>
        /// Songs whose file is no longer on disk are ignored.
        /// </summary>
        private void editor_AddSongFromLibrary(Entry song)
        {
            if (System.IO.File.Exists(song.AbsolutePath))
            {
                playlistStack.Items.Add(song);
            }
        }

        private void editor_PlaySongInHost(Entry song)
        {
            if (System.IO.File.Exists(song.AbsolutePath))
            {
                loaded = LoadSongFromEntry(song);
                maestro.Play();
                positionTimer.Start();
                playing = true;
            }
        }

        /// <summary>
        /// Splits all text in the search box on spaces, tabs, line breaks and NUL, dropping empty
        /// pieces, so "jazz  piano" followed by a line break gives two keywords. The match-all
        /// option is passed with them to the library query.
        /// </summary>
        private void searchLibrary_Click(object sender, RoutedEventArgs e)
        {
            TextRange textRange = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            string[] keywords = textRange.Text.Split(new char[] { ' ', '\t', '\n', '\r', '\0' }, StringSplitOptions.RemoveEmptyEntries);
            List<Entry> results = Library.Instance.QueryKeywords((bool)optionMatchAll.IsChecked, keywords);

            searchResults.ItemsSource = results;
        }

        /// <summary>
        /// Plays the selected search result at once if its file exists, without touching the
        /// playlist.
        /// </summary>
        private void PlaySelectedResult(object sender, RoutedEventArgs e)
        {
            Entry entry = searchResults.SelectedItem as Entry;
            if (entry != null && File.Exists(entry.AbsolutePath))
            {
                loaded = LoadSongFromEntry(entry);
                maestro.Play();
                positionTimer.Start();
                playing = true;
            }
        }

        private void addToPlaylist(object sender, RoutedEventArgs e)
        {
            Entry entry = searchResults.SelectedItem as Entry;
            if (entry != null && File.Exists(entry.AbsolutePath))
            {
                playlistStack.Items.Add(entry);
            }
        }

        private void btnFastForward_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void btnFastForward_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Releasing the slider seeks to where the thumb was dropped and lets the timer resume
        /// moving it.
        /// </summary>
        private void mediaPositionSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            maestro.Position = TimeSpan.FromSeconds(mediaPositionSlider.Value);
            isSeeking = false;
        }

        private void mediaPositionSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isSeeking = true;
        }
    }
}
