using Amazon;
using Amazon.Runtime;
using Amazon.SecretsManager;
using Amazon.SecretsManager.Model;
using Common.Logging;
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brisalia.Commons.AWSSecrets
{
    public static class SecretsRetriever
    {

        /// <summary>
        /// Fetches the current version of one secret synchronously. The listed service errors are
        /// logged as fatal and rethrown.
        /// </summary>
        public static JObject GetSecret(String accessKey, String secretAccessKey, String region, String secretName)
        {
            ILog log = LogManager.GetLogger("Brisalia.Commons.AWSSecrets.SecretsRetriever");

            string secret = "";
            MemoryStream memoryStream = new MemoryStream();

            IAmazonSecretsManager client = CreateAWSClient(accessKey, secretAccessKey, region);

            GetSecretValueRequest request = new GetSecretValueRequest();
            request.SecretId = secretName;
            request.VersionStage = "AWSCURRENT"; // VersionStage defaults to AWSCURRENT if unspecified.

            GetSecretValueResponse response = null;

            // In this sample we only handle the specific exceptions for the 'GetSecretValue' API.
            // See https://docs.aws.amazon.com/secretsmanager/latest/apireference/API_GetSecretValue.html
            // We rethrow the exception by default.
            try
            {
                // GetAwaiter().GetResult() blocks the caller and rethrows the service exception
                // itself rather than an AggregateException, so the specific catch blocks below can
                // match it.
                response = client.GetSecretValueAsync(request).GetAwaiter().GetResult();
            }
            catch (DecryptionFailureException e)
            {
                log.FatalFormat("Unable to decrypt: {0} with message: {1}", secretName, e.Message);
                // Secrets Manager can't decrypt the protected secret text using the provided KMS key.
                throw;
            }
            catch (InternalServiceErrorException e)
            {
                log.FatalFormat("Internal Server Error while retrieving: {0} with message: {1}", secretName, e.Message);
                // An error occurred on the server side.
                throw;
            }
            catch (InvalidParameterException e)
            {
                log.FatalFormat("InvalidParameterException while retrieving: {0} with message: {1}", secretName, e.Message);
                // You provided an invalid value for a parameter.
                throw;
            }
            catch (InvalidRequestException e)
            {
                log.FatalFormat("InvalidRequestException while retrieving: {0} with message: {1}", secretName, e.Message);
                // You provided a parameter value that is not valid.
                throw;
            }
            catch (ResourceNotFoundException e)
            {
                log.FatalFormat("ResourceNotFoundException while retrieving: {0} with message: {1}", secretName, e.Message);
                // We can't find the resource that you asked for.
                throw;
            }
            catch (AggregateException e)
            {

                //Rethrow under aggregate exception
                throw e.InnerException;

            }
            // Depending on whether the secret is a string or binary, one of these fields will be populated.
            if (response.SecretString != null)
            {
                secret = response.SecretString;
            }
            else {
                StreamReader reader = new StreamReader(response.SecretBinary);
                // A binary secret is accepted only if its bytes are Base64 text of UTF-8 JSON;
                // other content makes FromBase64String throw a FormatException.
                secret = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadToEnd()));
            }

            // The secret must be a JSON object. An array or plain value makes JObject.Parse throw.
            return JObject.Parse(secret);
        }

        private static AmazonSecretsManagerClient CreateAWSClient(String accessKey, String secretAccessKey, String region)
        {
            // Both keys must be non-empty to use them. If either is null or empty, the client
            // falls back to the SDK's default credential lookup.
            if (!String.IsNullOrEmpty(accessKey) && !String.IsNullOrEmpty(secretAccessKey))
            {

                return new AmazonSecretsManagerClient(accessKey, secretAccessKey, Amazon.RegionEndpoint.GetBySystemName(region));

            }
            else
            {

                return new AmazonSecretsManagerClient(Amazon.RegionEndpoint.GetBySystemName(region));

            }
        }


    }
}
