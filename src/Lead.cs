using System;

namespace Obsalin
{
    public class LeadTarget
    {
        public string Url { get; set; }
        public string Name { get; set; }
    }

    public class Lead
    {
        /// <summary>
        /// Url is the key. StartScrape finds duplicates and removes targets by it.
        /// </summary>
        public string Url { get; set; }
        public string Name { get; set; }
        public string ExtId { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Category { get; set; }
        public string Photo { get; set; }
        public string Phone { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// StartScrape's final wait counts a lead with a value below 2 as still pending.
        /// </summary>
        public int Progres { get; set; }
    }

    public class Log
    {
        public DateTime Time { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
