/*
 * Request and response pair for resolving recipients: notification entities, a document context
 * and an account id go in, and a list of TargetUser comes back.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using Brisalia.Auth.Unlock.Contracts.Structures;
using Brisalia.ppdf.Contracts;

namespace NotificationService.Contracts;

[MessagePackObject]
public class TargetUsersRequest
{
    [Key(0)]
    public List<NotificationEntity> Entities { get; set; }

    [Key(1)]
    public DocumentContext DocumentContext { get; set; }

    [Key(2)]
    public Guid AccountId { get; set; }
}

[MessagePackObject]
public class TargetUsersResponse
{
    [Key(0)]
    public List<TargetUser> TargetUsers;
}
