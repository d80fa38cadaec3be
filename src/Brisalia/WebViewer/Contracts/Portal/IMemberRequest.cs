/*
 * Contract for requests carrying an account GUID plus user and group string IDs.
 */
using System;

namespace Brisalia.WebViewer.Contracts.Portal
{
    public interface IMemberRequest
    {
        Guid AccountId { get; set; }
        string UserId { get; set; }
        string GroupId { get; set; }
    }
}
