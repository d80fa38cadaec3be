/*
 * One named form value, which can be given as plain text, as a hashed value with its hashing key,
 * or as an encrypted value.
 */
namespace Brisalia.ppdf.Contracts
{
    public class FormField
    {
        public string Name { get; set; }

        public string TextValue { get; set; }

        public string HashedValue { get; set; }

        public string HashingKey { get; set; }

        public string EncryptedValue { get; set; }
    }
}
