/*
 * Pairs an account's storage limit with the storage it currently uses.
 */
namespace Brisalia.ppdf.Contracts
{
    public class AccountStorageInfo
    {
        public long StorageLimit { get; set; }
        public long StorageUsed { get; set; }
    }
}
