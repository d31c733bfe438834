/*
 * Wraps one WPF MediaPlayer so the window can open, play, pause, stop and adjust a playlist Entry.
 * Open stops the current media, opens the entry's absolute path and remembers the entry. When the
 * media finishes opening, MediaUpdate is raised with the entry's title (or its path when the title
 * is empty), position 0 and the duration in seconds. At the end of a track the player rewinds and
 * plays again, so a song loops until something else is opened or stopped.
 */
using System;
using System.Windows;
using System.Windows.Media;

using MaestroLibrary;

namespace BGMaestro
{
    public class MaestroConductor
    {
        private Entry playingSong;
        private MediaPlayer maestro = new MediaPlayer();

        public event EventHandler<MediaUpdateEventArgs> MediaUpdate;

        #region properties
        public bool HasAudio { get { return maestro.HasAudio; } }

        public TimeSpan Position { get { return maestro.Position; } set { maestro.Position = value; } }

        public double SpeedRatio { get { return maestro.SpeedRatio; } set { maestro.SpeedRatio = value; } }

        public double Volume { get { return maestro.Volume; } set { maestro.Volume = value; } }
        #endregion

        #region public methods
        public MaestroConductor()
        {
            maestro.MediaOpened += UpdateDuration;
            maestro.MediaFailed += MediaError;
            maestro.MediaEnded += BackgroundLooping;
            maestro.SpeedRatio = 1;
        }

        public void Open(Entry song)
        {
            maestro.Stop();
            maestro.Open(new Uri(song.AbsolutePath, UriKind.Absolute));
            // Speed goes back to normal for each newly opened song.
            maestro.SpeedRatio = 1;
            playingSong = song;
        }

        public void Play()
        {
            maestro.Play();
        }

        public void Pause()
        {
            maestro.Pause();
        }

        public void Stop()
        {
            maestro.Stop();
        }
        #endregion

        #region private methods
        private void OnMediaUpdate(string title, double position, double duration)
        {
            if(MediaUpdate != null)
            {
                MediaUpdate(this, new MediaUpdateEventArgs(title, position, duration));
            }
        }

        /// <summary>
        /// Runs on MediaOpened, so the duration is read only once the player knows it.
        /// </summary>
        private void UpdateDuration(object sender, EventArgs e)
        {
            string title = playingSong.Title;
            if(string.IsNullOrEmpty(title))
            {
                title = playingSong.AbsolutePath;
            }
            OnMediaUpdate(title, 0, maestro.NaturalDuration.TimeSpan.TotalSeconds);
        }

        /// <summary>
        /// Loops the track by rewinding to zero and playing again.
        /// </summary>
        private void BackgroundLooping(object sender, EventArgs e)
        {
            maestro.Position = TimeSpan.Zero;
            maestro.Play();
        }

        /// <summary>
        /// Forgets the entry and shows the player's error in a message box.
        /// </summary>
        private void MediaError(object sender, ExceptionEventArgs e)
        {
            playingSong = null;
            MessageBox.Show("Media failed - " + e.ErrorException.Message);
        }
        #endregion
    }
}
