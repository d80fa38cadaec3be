/*
 * Bookmark at a point in time, stored as a TimeSpan, with a description.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class PlayerBookmark
    {
        public TimeSpan Time { get; set; }

        public string Description { get; set; }
    }
}
