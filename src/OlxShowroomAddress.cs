/*
 * Holds a postal address and its coordinates as plain strings, each public property reading and
 * writing one private field with no checks.
 */
using System.Diagnostics;

namespace Obsalin
{
	public class OlxShowroomAddress
	{
        /// <summary>
        /// Hiding each backing field from the debugger means every value shows once, under its
        /// property name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _pincode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _addressLine1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _addressLine2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _locality;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _city;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _state;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _latitude;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _longitude;

        /// <summary>
        /// Pincode alone starts with a capital letter, so code that matches members by exact name
        /// must use this spelling.
        /// </summary>
        public string Pincode { get => _pincode; set => _pincode = value; }

        public string addressLine1 { get => _addressLine1; set => _addressLine1 = value; }

        public string addressLine2 { get => _addressLine2; set => _addressLine2 = value; }

        public string locality { get => _locality; set => _locality = value; }

        public string city { get => _city; set => _city = value; }

        public string state { get => _state; set => _state = value; }

        /// <summary>
        /// Coordinates stay as text and are never parsed here, so any string or null is kept as
        /// given.
        /// </summary>
        public string latitude { get => _latitude; set => _latitude = value; }

        public string longitude { get => _longitude; set => _longitude = value; }
    }
}
