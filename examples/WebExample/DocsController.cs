using System.Collections.Generic;
using System.Web.Http;
using Common.Logging;

namespace Brisalia.Examples.Web
{
    public class DocsController : ApiController
    {
        private static readonly Dictionary<int, string> Docs = new Dictionary<int, string> { { 1, "Getting started" }, { 2, "Security" } };
        private readonly ILog _log = LogManager.GetLogger<DocsController>();

        public IEnumerable<string> Get()
        {
            _log.Info(m => m("documents listed for {0}", User.Identity.Name));
            return Docs.Values;
        }

        public string Get(int id)
        {
            // an unknown id throws: the global exception handler logs it and the caller gets a 500
            return Docs[id];
        }
    }
}
