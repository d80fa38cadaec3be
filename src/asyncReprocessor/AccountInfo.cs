/*
 * Pairs an account Guid with its EipUrl string, both set through the constructor.
 */
using System;

namespace asyncReprocessor
{
    class AccountInfo
    {
        public Guid Id { get; set; }
        public string EipUrl { get; set; }

        public AccountInfo(Guid id, string eipUrl)
        {
            Id = id;
            EipUrl = eipUrl;
        }
    }
}
