using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Common.Logging.Log4Net;
using Brisalia.Commons.Security;
using Brisalia.Commons.Security.WebApi;
using Brisalia.Commons.Web;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Examples.Web
{
    public class Global : WebApplication<Log4NetLoggerFactoryAdapter>
    {
        static Global()
        {
            // A static constructor runs once, before the first Global instance is built, so the
            // controller registration is in place before startup.
            SafeControllerRegistry.RegisterControllers(typeof(Global), SafeControllerRegistry.Api<DocsController>());
        }

        public Global() : base("example", false, typeof(Global).Assembly)
        {
        }

        protected override void OnAppStart()
        {
            // Every comma-separated entry is trimmed and parsed. A malformed or empty entry, such
            // as one left by a trailing comma, makes Guid.Parse throw and stops startup.
            var apiKeys = AppProperties.GetProperty("example.api.keys").Split(',').Select(key => Guid.Parse(key.Trim())).ToList();
            var roles = new BasicRoleConfigProvider();
            roles.Configure().CreateDenyByDefaultRole("reader", "example").AllowIf("GET", "/api/*");
            var principalFactory = new ApiKeyPrincipalFactory(new DefaultApiKeyAuthenticator(apiKeys, roles.GetRolesByName("reader").ToList()));
            var securityHeaders = new Lazy<ISecurityHeadersProvider>(() => new ExampleSecurityHeaders());

            GlobalConfiguration.Configure(config =>
            {
                // Web API tries routes in the order they are registered. This "log" route must
                // stay ahead of the generic "api" route, or api/log/... URLs would be matched by
                // the generic one.
                config.Routes.MapHttpRoute("log", "api/log/{action}/{id}", new { controller = "Log", id = RouteParameter.Optional });
                config.Routes.MapHttpRoute("api", "api/{controller}/{id}", new { id = RouteParameter.Optional });

                // Message handlers see the request in the order they are added, so reordering
                // these changes what each later handler finds on the request.
                config.MessageHandlers.Add(new GlobalSecurityHeadersDelegatingHandler(securityHeaders));
                config.MessageHandlers.Add(new TokenExtractorMessageHandler(new GenericTokenExtractor<ApiKeyToken>(new Dictionary<string, string> { { "X-Api-Key", "ApiKey" } })));
                config.MessageHandlers.Add(new AuthenticationMessageHandler(principalFactory));
                config.MessageHandlers.Add(new AuthorizationMessageHandler(new RuleRequestAuthorizator(), new DefaultAppIdProvider("example")));
                config.Filters.Add(new GlobalExceptionHandlerAttribute { GlobalExceptionHandler = GlobalExceptionHandler, ErrorProcessor = new ActionErrorProcessor() });
                // The activator fetched before Replace is wrapped by the new one, so it still
                // delegates to the previous activator.
                config.Services.Replace(typeof(IHttpControllerActivator), new ExampleControllerActivator(config.Services.GetHttpControllerActivator()));
            });

            Logger.Info("example started");
        }
    }
}
