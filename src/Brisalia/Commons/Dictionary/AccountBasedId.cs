/*
 * Identifies an entity by account and string id, and turns such ids into ByteArrayKey values. A
 * key holds the 16 account GUID bytes followed by either the id's 16 GUID bytes or its UTF-8 text.
 * ByteArrayKey wraps the byte array, delegates equality and hashing to ByteArrayKeyComparer, and
 * prints itself as Base64.
 */
using System;
using System.Linq;
using System.Text;
using MessagePack;

namespace Brisalia.Commons.Dictionary
{
    [MessagePackObject]
    public struct AccountBasedId
    {
        [Key(0)]
        public Guid AccountId;
        [Key(1)]
        public String Id; 

        public static bool operator !=(AccountBasedId a, AccountBasedId b)
        {
            // Both operators compare Id by ordinal string equality, the same as Equals.
            return a.AccountId != b.AccountId || a.Id != b.Id;
        }

        public static bool operator ==(AccountBasedId a, AccountBasedId b)
        {
            return a.AccountId == b.AccountId && a.Id == b.Id;
        }

        public bool Equals(AccountBasedId other)
        {
            return AccountId.Equals(other.AccountId) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return obj is AccountBasedId && Equals((AccountBasedId) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR keeps the two parts from cancelling out. A
                // null Id contributes nothing.
                return (AccountId.GetHashCode() * 397) ^ (Id != null ? Id.GetHashCode() : 0);
            }
        }
    }

    public static class AccountBasedIdExtensions
    {
        public static ByteArrayKey GetKeyFromId(this AccountBasedId accId)
        {
            // Any GUID format that Guid.TryParse accepts, with or without braces or dashes, yields
            // the same key, so two ids that differ as strings can share a key.
            if (Guid.TryParse(accId.Id, out var guid))
            {
                return CreateKeyFromGuid(accId.AccountId, guid);
            }
            else
            {
                // Id must not be null here, because Encoding.UTF8.GetBytes throws on null. For
                // example, the id abc gives 16 + 3 = 19 bytes.
                byte[] bytes = accId.AccountId.ToByteArray().Concat(Encoding.UTF8.GetBytes(accId.Id)).ToArray();
                return new ByteArrayKey(bytes);
            }
        }

        public static ByteArrayKey CreateKeyFromGuid(Guid accountId, Guid id)
        {
            byte[] bytes = accountId.ToByteArray().Concat(id.ToByteArray()).ToArray();
            return new ByteArrayKey(bytes);
        }
    }

    public struct ByteArrayKey
    {
        /// <summary>
        /// A zero-length key. default(ByteArrayKey), by contrast, holds a null array.
        /// </summary>
        public static readonly ByteArrayKey Empty = new ByteArrayKey(new byte[]{});
        
        private readonly byte[] _bytes;

        /// <summary>
        /// Returns a copy, so callers cannot change the key through it.
        /// </summary>
        public byte[] Bytes{ get { return _bytes.ToArray(); } }

        public bool IsEmpty => _bytes.Length == 0;

        public ByteArrayKey(byte[] bytes)
        {
            // The array is kept as given, so changing it afterwards changes the key and its hash.
            _bytes = bytes;
        }

        public override bool Equals(object obj)
        {
            if (obj is ByteArrayKey otherKey)
            {
                return ByteArrayKeyComparer.ByteArrayKeyComparerInstance.Equals(this._bytes, otherKey._bytes);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ByteArrayKeyComparer.ByteArrayKeyComparerInstance.GetHashCode(_bytes);
        }

        public override string ToString()
        {
            // A 32-byte key prints as 44 Base64 characters.
            return Convert.ToBase64String(_bytes);
        }
    }
}
