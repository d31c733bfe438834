/*
 * Tests the Library singleton against real files in a temporary folder unique to each test: adding
 * songs, saving and loading, merging, keyword queries, and refusing a library file that carries a
 * DTD. The constructor empties MusicLibrary so each test starts clean, and Dispose deletes the
 * folder afterwards. The AddSong helper writes an empty file, registers it, then attaches keywords
 * to the last entry, so the tests rely on Library.AddSong appending at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace MaestroLibrary.Tests
{
    /// <summary>
    /// Library is a singleton, so all its tests stay in this one class, whose tests xunit runs one
    /// at a time.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps tests from seeing one another's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public LibraryTests()
        {
            Directory.CreateDirectory(folder);
            // The singleton keeps entries from earlier tests, so without this clear the counts and
            // orders asserted below would fail.
            Library.Instance.MusicLibrary.Clear();
        }

        public void Dispose()
        {
            // The recursive delete also removes the saved .msl files.
            Directory.Delete(folder, true);
        }

        private void AddSong(string fileName, params string[] keywords)
        {
            string path = Path.Combine(folder, fileName);
            File.WriteAllText(path, "");
            Library.Instance.AddSong(path);
            foreach (string keyword in keywords)
            {
                // Keywords go onto the entry that was just added, which is only correct while
                // AddSong places it last.
                Library.Instance.MusicLibrary.Last().Keywords.Add(keyword);
            }
        }

        private static string[] Titles(IEnumerable<Entry> songs)
        {
            return songs.Select(song => song.Title).ToArray();
        }

        [Fact]
        public void AddSongTakesTitleFromFileNameAndKeepsPath()
        {
            AddSong("Harbour Night.mp3");

            Entry song = Assert.Single(Library.Instance.MusicLibrary);
            Assert.Equal("Harbour Night", song.Title);
            Assert.Equal(Path.Combine(folder, "Harbour Night.mp3"), song.AbsolutePath);
        }

        [Fact]
        public void SavedLibraryLoadsBackWithKeywords()
        {
            AddSong("calm.mp3", "calm", "night");
            AddSong("battle.wav", "battle");
            string file = Path.Combine(folder, "songs.msl");
            Library.Instance.SaveLibrary(file);
            Library.Instance.MusicLibrary.Clear();

            Library.Instance.LoadLibrary(file);

            Assert.Equal("MaestroLibrary", XDocument.Load(file).Root.Name.LocalName);
            // Titles come from the file names without extension, and the entries load back in the
            // order they were saved.
            Assert.Equal(new[] { "calm", "battle" }, Titles(Library.Instance.MusicLibrary));
            Assert.Equal(new[] { "calm", "night" }, Library.Instance.MusicLibrary[0].Keywords);
            Assert.Equal(Path.Combine(folder, "battle.wav"), Library.Instance.MusicLibrary[1].AbsolutePath);
        }

        [Fact]
        public void MergeAppendsTheFileEntriesEachTime()
        {
            AddSong("calm.mp3");
            string file = Path.Combine(folder, "songs.msl");
            Library.Instance.SaveLibrary(file);
            Library.Instance.MusicLibrary.Clear();
            AddSong("battle.wav");

            Library.Instance.MergeLibrary(file);
            Library.Instance.MergeLibrary(file);

            // The merge keeps the existing battle entry and appends the file's single entry on
            // each call, without removing duplicates, so calm appears twice.
            Assert.Equal(new[] { "battle", "calm", "calm" }, Titles(Library.Instance.MusicLibrary));
        }

        [Fact]
        public void QueryMatchesAnyOrAllKeywordsCaseSensitively()
        {
            AddSong("calm.mp3", "calm", "night");
            AddSong("storm.mp3", "night", "rain");
            AddSong("battle.wav", "battle");

            // With false, any keyword is enough, so calm matches through "calm" and storm through
            // "rain". With true, every keyword must match, so only storm has both night and rain.
            // An empty query returns nothing, and "Night" does not match "night".
            Assert.Equal(new[] { "calm", "storm" }, Titles(Library.Instance.QueryKeywords(false, "calm", "rain")));
            Assert.Equal(new[] { "storm" }, Titles(Library.Instance.QueryKeywords(true, "night", "rain")));
            Assert.Empty(Library.Instance.QueryKeywords(false));
            Assert.Empty(Library.Instance.QueryKeywords(false, "Night"));
        }

        [Fact]
        public void LibraryFileWithDtdIsRefusedAndLibraryKept()
        {
            AddSong("calm.mp3");
            EntryCollection before = Library.Instance.MusicLibrary;
            string file = Path.Combine(folder, "dtd.msl");
            // The DOCTYPE declares an internal entity, which is enough to make loading fail.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><!DOCTYPE MaestroLibrary [<!ENTITY song \"x\">]><MaestroLibrary />");

            Exception error = Assert.Throws<InvalidOperationException>(() => Library.Instance.LoadLibrary(file));

            Assert.IsType<XmlException>(error.InnerException);
            // After the failure, the same collection object is still in place with its old
            // contents.
            Assert.Same(before, Library.Instance.MusicLibrary);
            Assert.Equal(new[] { "calm" }, Titles(Library.Instance.MusicLibrary));
        }
    }
}
