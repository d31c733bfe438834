/*
 * Declares an empty type whose only member is a do-nothing constructor.
 */
using System.Xml.Serialization;

namespace BGMaestro
{
    public class Playlist
    {
        public Playlist()
        {
        }
    }
}
