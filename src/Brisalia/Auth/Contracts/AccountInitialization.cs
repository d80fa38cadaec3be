/*
 * Carries the account id, staff user id and reader for an account's initialization.
 */
using System;

namespace Brisalia.Auth.Contracts
{
	public class AccountInitialization
	{
		public string AccountId { get; set; }
		public Guid StaffUserId { get; set; }
		public Reader Reader { get; set; }
    }
}
