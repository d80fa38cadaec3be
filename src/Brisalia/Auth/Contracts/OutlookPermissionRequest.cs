/*
 * Pairs a list of email addresses with a list of documents and an activation URI.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts {
	public class OutlookPermissionRequest
	{
		public List<string> Emails { get; set; }
		public List<OutlookDocument> Documents { get; set; }
		public Uri ActivationUri { get; set; }
	}
}
