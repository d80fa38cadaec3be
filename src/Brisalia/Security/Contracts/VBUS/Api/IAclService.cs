/*
 * Declares the ACL requests: resolving the target users for a document context, and looking up
 * users by id within one account as AnnotatedBy entries.
 */
using NotificationService.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using Brisalia.WebViewer.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsPrefixable = true)]
    public interface IAclService
    {
        [Action((ushort)GetTargetUsersForDocumentContextActions.GetTargetUsersForDocumentContext)]
        Task<List<TargetUser>> GetTargetUsersForDocumentContext(TargetUsersRequest request, CancellationToken ct);

        /// <summary>
        /// The action number is written with global:: and the full namespace because a bare
        /// GetUsersByIds inside this interface would resolve to the method of the same name first.
        /// </summary>
        [Action((ushort)global::Brisalia.Security.Contracts.VBUS.Api.GetUsersByIds.GetUsersByIdsName)]
        Task<List<AnnotatedBy>> GetUsersByIds(Guid accountId, IEnumerable<string> ids);
    }
}
