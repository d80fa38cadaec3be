using System;
using System.Net;
using System.Threading.Tasks;
using Brisalia.Auth.Contracts;
using Brisalia.Auth.Contracts.Reports;
using Brisalia.ppdf.Contracts;
using Version = Brisalia.ppdf.Contracts.Version;

namespace Brisalia.ppdf.Client
{
	/// <summary>
	/// The interface which will be consumed by CCA tests. This interface can be compared to
	/// the swagger documentation. The EipClient class implements this interface.
	/// </summary>
	public interface IEipClient
	{
		/// <summary>
		/// Creates a new user form the given arguments
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="reader">the <see cref="Reader"/> to use</param>
		Task<Reader> CreateUser(RequestContext session, Reader reader);

		/// <summary>
		/// Does an unlock flow for the given arguments
		/// </summary>
		/// <param name="request">the login <see cref="Credentials"/></param>
		/// <param name="accountId">the account's id to login to</param>
		/// <param name="version">the <see cref="Version"/> to unlock</param>
		/// <param name="deviceId">The given device. </param>
		/// <param name="folderIdPath">A folder inbetween the version and the root directory.</param>
		/// <param name="ipAddress">The ip address to use</param>
		/// <param name="contentType">The <see cref="Version"/> format. Choices are "std" or "cco". "cco" enables encryption.</param>
		/// <returns>a result <see cref="FormSubmitResult"/></returns>
		Task<FormSubmitResult> UnlockUser( Credentials request, Guid accountId, Version version, string deviceId,
			string folderIdPath, string ipAddress, string contentType = "std");

		/// <summary>
		/// Creates the given policy
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="policy">The <see cref="AccessPolicy"/> to use</param>
		Task<AccessPolicy> CreatePolicy(RequestContext session, AccessPolicy policy);

		/// <summary>
		/// Sets the <see cref="AccountSettings"/> to use for the whole account.
		/// Note: This function does not return any content
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="settings">The new <see cref="AccountSettings"/> to make.</param>
		Task<HttpStatusCode> SetGlobalSettings(RequestContext session, AccountSettings settings);

		/// <summary>
		/// Sets the <see cref="Permission"/> to use for a reader and document.
		/// Note: This function does not return any content
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="permission">The new <see cref="Permission"/> to make.</param>
		Task<HttpStatusCode> SetPermission(Permission permission, RequestContext session);

		/// <summary>
		/// Gets a top-level <see cref="Group"/> by its name.
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="name">The name of the group</param>
		Task<Group> GetGroup(RequestContext session, string name);

		/// <summary>
		/// Creates a new <see cref="Group"/>
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="group">The <see cref="Group"/> with readers which must exist and group ids which must exist and must not form a cycle.</param>
		Task<Group> CreateGroup(RequestContext session, Group group);

		/// <summary>
		/// Adds users to a <see cref="Group"/> by the group's id.
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="id">The id of the group to update</param>
		/// <param name="membershipUpdate">The members which must exist to add</param>
		Task<HttpStatusCode> AddGroupMembers(RequestContext session, string id, MembershipUpdate membershipUpdate);

		/// <summary>
		/// Clears the document usage for the specified readers and versions
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="request">the <see cref="ClearUsageReportRequest"/> to use </param>
		Task ClearDocumentUsage(RequestContext session, ClearUsageReportRequest request);

		/// <summary>
		/// Gets the <see cref="ReaderUsage"/> associated with the given reader
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="readerId">The id of the reader to lookup usage for</param>
		/// <param name="type">The <see cref="ReportType"/> to use</param>
		/// <param name="page">A <see cref="Page"/>of objects to retriev</param>
		/// <param name="sort">Controls how the result should be sorted</param>
		Task<Brisalia.Auth.Contracts.PagedContract<ReaderUsage>> GetReaderDocumentUsageReport(string readerId, ReportType type,
			Brisalia.Auth.Contracts.Page page, string sort, RequestContext session);

		/// <summary>
		/// Retrieves a <see cref="Reader"/> by using a username
		/// </summary>
		/// <remarks>
		/// This could return a <see cref="GroupReader"/>
		/// </remarks>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="username">The username of the reader to lookup</param>
		Task<Reader> FindReaderByUsername(RequestContext session, string username);

		/// <summary>
		/// Retrieves a <see cref="Reader"/> by using an id.
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="id">The id of the reader to lookup</param>
		Task<Reader> FindReaderById(RequestContext session, string id);

		/// <summary>
		/// Gets the <see cref="AccountSettings"/>
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		Task<AccountSettings> GetAccountSettings(RequestContext session);

		/// <summary>
		/// Sets the <see cref="AccountSettings"/>
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		/// <param name="settings">The <see cref="AccountSettings"/> to use</param>
		Task<AccountSettings> SetAccountSettings(RequestContext session, AccountSettings settings);

		/// <summary>
		/// Gets the available Timezones of the account
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		Task<System.Collections.Generic.List<Timezone>> GetTimeZones(RequestContext session);

		/// <summary>
		/// Gets the available <see cref="Location"/>s of the account
		/// </summary>
		/// <param name="session">the given <see cref="RequestContext"/> to use </param>
		Task<System.Collections.Generic.List<Location>> GetAvailableLocations(RequestContext session);
	}
}
