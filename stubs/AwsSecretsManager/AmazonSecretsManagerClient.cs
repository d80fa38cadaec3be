// Stands in for the AWS Secrets Manager client of AWSSDK.SecretsManager (not served here): only the members that
// SecretsRetriever calls. Secrets are kept on this machine: one JSON file per secret, "{SecretId}.json", in the folder
// named by the environment variable AWS_SECRETS_FOLDER.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.SecretsManager.Model;

namespace Amazon.SecretsManager
{
    public interface IAmazonSecretsManager
    {
        Task<GetSecretValueResponse> GetSecretValueAsync(GetSecretValueRequest request, CancellationToken cancellationToken = default(CancellationToken));
    }

    public class AmazonSecretsManagerClient : IAmazonSecretsManager
    {
        public const string SecretsFolderVariable = "AWS_SECRETS_FOLDER";

        private readonly RegionEndpoint _region;

        /// <summary>
        /// Both keys are ignored in this stub, unlike the AWS client, which signs every request
        /// with them.
        /// </summary>
        public AmazonSecretsManagerClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
            _region = region;
        }

        public AmazonSecretsManagerClient(RegionEndpoint region)
        {
            _region = region;
        }

        public Task<GetSecretValueResponse> GetSecretValueAsync(GetSecretValueRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() => GetSecretValue(request), cancellationToken);
        }

        /// <summary>
        /// VersionStage is ignored in this stub, which reads the same file for any stage, unlike
        /// AWS, which returns the version carrying that stage label.
        /// </summary>
        private GetSecretValueResponse GetSecretValue(GetSecretValueRequest request)
        {
            if (string.IsNullOrEmpty(request.SecretId))
            {
                throw new InvalidParameterException("SecretId is required");
            }
            var folder = Environment.GetEnvironmentVariable(SecretsFolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                throw new InvalidRequestException("no secrets folder: set the environment variable " + SecretsFolderVariable);
            }
            var file = Path.Combine(folder, request.SecretId + ".json");
            if (!File.Exists(file))
            {
                throw new ResourceNotFoundException("Secrets Manager can't find the specified secret " + request.SecretId + " in region " + _region.SystemName);
            }
            return new GetSecretValueResponse
            {
                SecretString = File.ReadAllText(file)
            };
        }
    }
}

namespace Amazon.SecretsManager.Model
{
    public class GetSecretValueRequest
    {
        public string SecretId { get; set; }
        public string VersionStage { get; set; }
    }

    public class GetSecretValueResponse
    {
        public string SecretString { get; set; }
        /// <summary>
        /// Never set in this stub; AWS fills it when the secret was stored as binary.
        /// </summary>
        public MemoryStream SecretBinary { get; set; }
    }

    public class DecryptionFailureException : AmazonServiceException
    {
        public DecryptionFailureException(string message) : base(message)
        {
        }
    }

    public class InternalServiceErrorException : AmazonServiceException
    {
        public InternalServiceErrorException(string message) : base(message)
        {
        }
    }

    public class InvalidParameterException : AmazonServiceException
    {
        public InvalidParameterException(string message) : base(message)
        {
        }
    }

    public class InvalidRequestException : AmazonServiceException
    {
        public InvalidRequestException(string message) : base(message)
        {
        }
    }

    public class ResourceNotFoundException : AmazonServiceException
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }
    }
}
