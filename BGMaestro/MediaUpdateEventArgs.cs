using System;

namespace BGMaestro
{
    /// <summary>
    /// Event arguments used to communicate that the current media being played
    /// by the Maestro Conductor has changed and authors of media consumers should
    /// update input to reflect the new media.
    /// </summary>
    public class MediaUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets title of the media currently loaded and playing in the Maestro Conductor.
        /// </summary>
        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the current position in the media playback in seconds (as double-precision floating-point value).
        /// </summary>
        public double CurrentPosition
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the total duration of the current media file, in seconds (as double precision floating-point value).
        /// </summary>
        public double Duration
        {
            get;
            private set;
        }

        /// <summary>
        /// Values are stored as given; the conductor passes 0 for the position and the natural
        /// duration in seconds, which the player uses as the slider maximum.
        /// </summary>
        public MediaUpdateEventArgs(string title, double position, double duration)
        {
            Title = title;
            CurrentPosition = position;
            Duration = duration;
        }
    }
}
