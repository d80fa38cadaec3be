/*
 * Supplies the services that plug an example Web API site into the Brisalia web commons: an
 * API-key token, a principal factory that turns the key into an identity with authentication type
 * "api-key", a fixed set of security response headers, an account provider and a controller
 * activator. The activator builds LogController itself, wiring Log4NetUtils, the account provider
 * and a log-group filter for the "example" group. It hands every other controller type to the
 * default activator it wraps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Brisalia.Commons.Diagnostics;
using Brisalia.Commons.Security;
using Brisalia.Commons.Web;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Examples.Web
{
    /// <summary>The token a caller sends in the X-Api-Key header (or cookie).</summary>
    public class ApiKeyToken : IAuthenticationToken
    {
        public Guid ApiKey { get; set; }
    }

    /// <summary>Makes the principal of a request from its API key; an unknown key fails authentication.</summary>
    public class ApiKeyPrincipalFactory : IPrincipalFactory
    {
        private readonly IApiKeyAuthenticator _authenticator;

        public ApiKeyPrincipalFactory(IApiKeyAuthenticator authenticator)
        {
            _authenticator = authenticator;
        }

        public Principal CreatePrincipal(IRequestContext wrappedRequest, IAuthenticationToken token)
        {
            // A token of any other type makes this cast throw InvalidCastException, so this
            // factory must only get ApiKeyToken tokens.
            var apiKey = ((ApiKeyToken)token).ApiKey;
            // ToList enumerates the authenticator's result once, here, so the principal keeps a
            // fixed list rather than a deferred query.
            return new Principal(new Identity(apiKey.ToString(), "api-key"), _authenticator.AuthenticateApiKey(apiKey).ToList());
        }
    }

    public class ExampleSecurityHeaders : ISecurityHeadersProvider
    {
        public KeyValuePair<string, string>[] GetSecurityHeaders(IRequestContext requestContext)
        {
            // The request context is not read, so every response gets the same three headers, in a
            // new array on each call.
            return new[]
            {
                new KeyValuePair<string, string>("X-Frame-Options", "DENY"),
                new KeyValuePair<string, string>("X-Content-Type-Options", "nosniff"),
                new KeyValuePair<string, string>("Referrer-Policy", "no-referrer"),
            };
        }
    }

    /// <summary>Every request may read the logs of all accounts.</summary>
    public class AllAccountsProvider : IRequestAccountProvider
    {
        public Guid GetAccountId(HttpRequestMessage httpRequestMessage) => Guid.Empty;
    }

    /// <summary>Gives LogController its three services; other controllers are made as usual.</summary>
    public class ExampleControllerActivator : IHttpControllerActivator
    {
        private readonly IHttpControllerActivator _defaultActivator;

        public ExampleControllerActivator(IHttpControllerActivator defaultActivator)
        {
            _defaultActivator = defaultActivator;
        }

        public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor controllerDescriptor, Type controllerType)
        {
            if (controllerType == typeof(LogController))
            {
                // Each request gets a new LogController with new services, and only the "example"
                // log group is included.
                return new LogController(new Log4NetUtils(), new AllAccountsProvider(), new IncludedLogGroupsProvider(new[] { "example" }));
            }

            return _defaultActivator.Create(request, controllerDescriptor, controllerType);
        }
    }
}
