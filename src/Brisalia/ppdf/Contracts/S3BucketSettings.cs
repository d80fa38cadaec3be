/*
 * Holds the access key pair and region used to reach an S3 bucket.
 */
namespace Brisalia.ppdf.Contracts
{
    public class S3BucketSettings
    {
        public string AccessKeyId { get; set; }
        public string SecretAccessKey { get; set; }
        public string Region { get; set; }
    }
}
