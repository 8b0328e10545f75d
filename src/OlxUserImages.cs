/*
 * Describes one image in a user profile's images array, with a text id, URL, height and a numeric
 * id, each stored unchanged.
 */
using System.Diagnostics;

namespace Obsalin
{
	public class OlxUserImages
	{
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _externalId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _height;

        /// <summary>
        /// This id is a long, wider than the int id in the user record.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _url;

        public string external_id { get => _externalId; set => _externalId = value; }

        public int height { get => _height; set => _height = value; }

        public long id { get => _id; set => _id = value; }

        public string url { get => _url; set => _url = value; }
    }
}
