/*
 * Decorates a provider so property values can carry tokens naming AWS Secrets Manager secrets,
 * which are replaced by fields of those secrets when read. The access settings aws.user,
 * aws.secret and aws.region are read once from the wrapped provider. Substitution is on only when
 * aws.region is non-empty; otherwise values pass through untouched. AwsTokenReplacer finds and
 * fills the tokens, and secrets are fetched through SecretsRetriever and then cached by name for
 * the life of the instance.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Common.Logging;
using Newtonsoft.Json.Linq;
using Brisalia.Commons.AWSSecrets;

namespace Brisalia.Commons.Config
{
    public class SecretPropertiesProvider : IPropertiesProvider
    {
        private readonly ILog                  _log      = LogManager.GetLogger<SecretPropertiesProvider>();
        /// <summary>
        /// Keyed by secret name, so one fetched secret can serve several tokens and several
        /// properties.
        /// </summary>
        private readonly ConcurrentDictionary<string, JObject> _cache    = new ConcurrentDictionary<string, JObject>();

        private readonly IPropertiesProvider _propertiesProvider;
        private readonly string              _awsUser;
        private readonly string              _awsSecret;
        private readonly string              _awsRegion;
        private readonly bool                _awsSupported;

        public IPropertiesProvider InternalProvider
        {
            get => _propertiesProvider;
        }
        
        public SecretPropertiesProvider(IPropertiesProvider propertiesProvider)
        {
            _propertiesProvider = propertiesProvider;
            _awsUser            = propertiesProvider.GetProperty("aws.user");
            _awsSecret          = propertiesProvider.GetProperty("aws.secret");
            _awsRegion          = propertiesProvider.GetProperty("aws.region");
            _awsSupported = !string.IsNullOrEmpty(_awsRegion);
            if (_awsSupported)
                _log.InfoFormat("AWS Secrets Manager is enabled");
            else
                _log.InfoFormat("AWS Secrets Manager is disabled");
        }

        public string GetProperty(string key)
        {
            if (_awsSupported)
            {
                var lProperty = _propertiesProvider.GetProperty(key);

                // Null, empty and whitespace-only values are returned as read, without token
                // parsing.
                if (string.IsNullOrWhiteSpace(lProperty))
                {
                    return lProperty;
                }

                var lTokens = AwsTokenReplacer.ListAwsTokens(lProperty, key);

                if (lTokens.Count == 0)
                {
                    return lProperty;
                }

                foreach (var lToken in lTokens)
                {
                    // Descobre o nome do secret AWS
                    var lSecretName = lToken.Key;
                    
                    // Obtém o valor do secret
                    if (!_cache.TryGetValue(lSecretName, out var lSecret))
                    {
                        lSecret = SecretsRetriever.GetSecret(_awsUser, _awsSecret, _awsRegion, lSecretName);
                        _cache[lSecretName] = lSecret;
                    }

                    // Each token takes one field of the secret's JSON object, chosen by its
                    // SecretProperty name.
                    lToken.SecretValue = lSecret[lToken.SecretProperty].Value<string>();
                }

                return AwsTokenReplacer.ApplySecretValues(lProperty, lTokens);
            }

            return _propertiesProvider.GetProperty(key);
        }

        /// <summary>
        /// Keys come unchanged from the wrapped provider.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get => _propertiesProvider.Keys;
        }
    }
}
