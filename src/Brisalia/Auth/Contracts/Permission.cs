/*
 * Pairs a reader id string with a document Guid as one permission.
 */
using System;

namespace Brisalia.Auth.Contracts
{
	public class Permission
	{
		public string ReaderId { get; set; }

		public Guid DocumentId { get; set; }
	}
}
