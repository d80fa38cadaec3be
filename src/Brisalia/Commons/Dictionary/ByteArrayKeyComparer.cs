/*
 * Compares byte arrays by content, not by reference, so that equal contents find the same
 * dictionary entry; the shared instance holds no state.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.Dictionary
{
    public class ByteArrayKeyComparer : IEqualityComparer<byte[]>
    {
        public static readonly ByteArrayKeyComparer ByteArrayKeyComparerInstance = new ByteArrayKeyComparer();

        public bool Equals(byte[] x, byte[] y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            // Null equals only null, which the reference check above has already caught.
            if (x == null || y == null || x.Length != y.Length)
            {
                return false;
            }
            for (var i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(byte[] bytes)
        {
            if (bytes == null)
            {
                return 0;
            }
            unchecked
            {
                var hash = 17;
                foreach (var b in bytes)
                {
                    // Equal contents give equal hashes: {1, 2} gives (17*31+1)*31+2 = 16370, and
                    // overflow wraps in unchecked.
                    hash = hash * 31 + b;
                }
                return hash;
            }
        }
    }
}
