/*
 * Keeps one shared in-memory music library and moves it to and from XML files. Songs are built
 * from file paths, with relative paths computed against the running assembly's folder, then
 * appended to the collection. Loading replaces the collection object, merging appends another
 * file's entries, and keyword queries filter the current contents. Reading XML goes through reader
 * settings that prohibit DTDs and disable external resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace MaestroLibrary
{
    public class Library
    {
        /// <summary>
        /// Cached lazily by ExecutingDirectory on first access.
        /// </summary>
        private static Uri _executingDirectory;

        private static Library _singletonInstance = new Library();

        /// <summary>
        /// Private so the static instance is the only one; it starts with an empty collection.
        /// </summary>
        private Library()
        {
            MusicLibrary = new EntryCollection();
        }

        public static Library Instance                                                                                                              //Singleton instance
        {
            get { return _singletonInstance;}
        }

        public EntryCollection MusicLibrary
        {
            get;
            private set;
        }

        public static Uri ExecutingDirectory
        {
            get
            {
                if (_executingDirectory == null)
                {
                    _executingDirectory = new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                }
                return _executingDirectory;
            }
        }

        /// <summary>
        /// Example: searching rock and live against keywords {live}, any-match mode misses rock,
        /// finds live and breaks, returning true, while all-match mode returns false at rock. With
        /// no search terms nothing matches, and comparison is case-sensitive.
        /// </summary>
        public List<Entry> QueryKeywords(bool matchAll, params string[] search)
        {
            return MusicLibrary.Where(song =>
            {
                bool found = false;
                foreach (string keyword in search)
                {
                    found = song.Keywords.Contains(keyword);
                    if (matchAll)
                    {
                        if (!found)
                        {
                            return false;
                        }
                    }
                    else if (found)
                    {
                        break;
                    }
                }
                return found;
            }).ToList();
        }

        public void AddSong(string fullPath)
        {
            Entry track = CreateSong(fullPath);
            Instance.MusicLibrary.Add(track);                                                                                                       //adds to library object instance
        }

        public Entry CreateSong(string fullPath)
        {
            Uri trackPath = new Uri(fullPath);
            trackPath = ExecutingDirectory.MakeRelativeUri(trackPath);
            // The title is the file name without extension, so a path ending in song.mp3 gets the
            // title song.
            Entry track = new Entry { AbsolutePath = fullPath, RelativePath = trackPath.ToString(), Title = Path.GetFileNameWithoutExtension(fullPath) } ;
            return track;
        }

        public void LoadLibrary(string filename)
        {
            XmlSerializer ser = new XmlSerializer(typeof(EntryCollection));
            using (StreamReader reader = new StreamReader(filename))
            using (XmlReader xmlReader = XmlReader.Create(reader, CreateSafeReaderSettings()))
            {
                // Assigns a new collection object instead of refilling the old one, so references
                // to the previous collection stop reflecting the library.
                MusicLibrary = ser.Deserialize(xmlReader) as EntryCollection;
            }
        }

        public void SaveLibrary(string filename)
        {
            XmlSerializer ser = new XmlSerializer(typeof(EntryCollection));
            // Overwrites any existing file.
            using (StreamWriter writer = new StreamWriter(filename))
            {
                ser.Serialize(writer, MusicLibrary);
            }
        }

        public void MergeLibrary(string filename)
        {
            XmlSerializer ser = new XmlSerializer(typeof(EntryCollection));
            EntryCollection incoming;
            using (StreamReader reader = new StreamReader(filename))
            using (XmlReader xmlReader = XmlReader.Create(reader, CreateSafeReaderSettings()))
            {
                incoming = ser.Deserialize(xmlReader) as EntryCollection;
            }
            // Entries are appended as read, with no duplicate check against existing songs.
            foreach(Entry incomingEntry in incoming)
            {
                MusicLibrary.Add(incomingEntry);
            }

        }

        private static XmlReaderSettings CreateSafeReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // A document containing a DTD makes reading throw instead of being processed.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return settings;
        }

    }
}
