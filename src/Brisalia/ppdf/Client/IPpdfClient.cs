using Brisalia.ppdf.Contracts;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using Brisalia.Auth.Contracts;
using Brisalia.WebViewer.Contracts;
using Brisalia.WebViewer.Contracts.Portal;
using Brisalia.Commons.Security;
using Version = Brisalia.ppdf.Contracts.Version;
using Watermark = Brisalia.ppdf.Contracts.Watermark;
using OutlookPermissionRequest = Brisalia.WebViewer.Contracts.OutlookPermissionRequest;

namespace Brisalia.ppdf.Client
{
	/// <summary>
	/// Main interface for use by Ppdf clients (exposed by import of Ppdf.Client module)
	/// </summary>
	public interface IPpdfClient
	{
		/// <summary>
		/// Authenticates by means of login/challenge/response using username and password
		/// </summary>
		/// <returns>Authentication response if success, exception otherwise</returns>
		Task<ResponseResponse> PpdfLogin(Credentials request);

		/// <summary>
		/// Upload a PDF to Ppdf for securing
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <param name="filePath">Location of the file on the disk</param>
		/// <param name="policyId">PolicyID to use when securing document. Null if tagged-PDF enabled.</param>
		/// <param name="dirName">A folder into the document will go</param>
		/// <param name="name">A given name for the document</param>
		/// <param name="asyncApi">Indicates if the document should be uploaded via an async endpoint.</param>
		/// <returns>The secured document version, if success, exception otherwise</returns>
		Task<Version> UploadPDF(RequestContext session, string filePath, string policyId, string dirName, string name = null, bool asyncApi=false, string externalKey ="");

		/// <summary>
		/// Gets a folder id associated with the given document
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <param name="dirName">The id of a document to lookup a folder for</param>
		/// <returns>The <see cref="Guid"/> associated with the folder</returns>
		Task<Guid> GetFolderId(RequestContext session, string dirName);

		/// <summary>
		/// Upload a reprocessed version of a PDF with the same ID as this document, and with
		/// the same access permissions as the current version.
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <param name="filePath">Location of the file on the disk</param>
		/// <param name="documentId">id of old Document to which this new Upload will be bound</param>
		/// <param name="policyId">PolicyId of bound Doc. Undefined behavior if this is not the policyId of bound Doc.</param>
		/// <returns>The secured document version, if success, exception otherwise</returns>
		Task<Version> ReuploadPDF(
			RequestContext session,
			string filePath,
			string documentId,
			string policyId);

		/// <summary>
		/// Download a secured version of a PDF
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <param name="outputFile">Location for secured PDF to be downloaded</param>
		Task<HttpResponseMessage> DownloadPdf(RequestContext session, string url, Stream outputFile);

		/// <summary>
		/// Creates an Account with Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<HttpResponseMessage> CreateAccount(RequestContext session, Account account);

		/// <summary>
		/// Updates an account
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<HttpResponseMessage> UpdateAccount(RequestContext session, Account account);

		/// <summary>
		/// Deletes an Account with Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<HttpResponseMessage> DeleteAccount(RequestContext session, Guid accountId);

		/// <summary>
		/// Creates a Security Policy within Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<Policy> CreatePolicy(RequestContext session, Policy policy);

		/// <summary>
		/// Creates a Tag within Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<Folder> CreateFolder(RequestContext session, Folder folder);

		/// <summary>
		/// Creates a Watermark within Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<Watermark> CreateWatermark(RequestContext session, Watermark watermark);

		/// <summary>
		/// Deletes a Watermark within Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<HttpResponseMessage> DeleteWatermark(RequestContext session, Guid watermarkId);

		/// <summary>
		/// Deletes a PDF
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task DeletePdf(RequestContext session, Guid docId);

		/// <summary>
		/// Deletes a PDF
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task DeletePdfs(RequestContext session, Guid[] docIds);

		/// <summary>
		/// Set Permissions for Readers on a PDF:
		/// Method Callers should follow a format which grants the specified Reader one
		/// or more of the permissions an Auth can view/add/edit. ex -
		/// outlookPermission = new OutlookPermissionRequest
		/// {
		///		DocumentVersionHexID = "0x1F0BD767B304AA148854365D73610C4B",
		///		PermissionList = new List<BasicPermission>
		///		{
		///			new BasicPermission
		///			{
		///				Name = "Reader_ADS_Permission",
		///				GroupId = null,
		///				ReaderDisplayName = "ADS",
		///				ReaderId = readerId,
		///				ReaderType = "Named",
		///				AccessAllowed = new ReaderAccess
		///				{
		///					CanRead = 1,
		///					CanPrint = 1,
		///					CanEdit = 1,
		///					CanSign = 1,
		///					CanManage = 1,
		///					CanAddNotes = 1,
		///					CanSeeNotes = 1,
		///					CanNotShare = 1
		///						},
		///				AccessDenied = new ReaderAccess
		///				{
		///					CanRead = 0,
		///					CanPrint = 0,
		///					CanEdit = 0,
		///					CanSign = 0,
		///					CanManage = 0,
		///					CanAddNotes = 0,
		///					CanSeeNotes = 0,
		///					CanNotShare = 0
		///				}
		///
		///			}
		///		}
		///	}
		///
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task SetReaderPermission(OutlookPermissionRequest request, RequestContext session);

		/// <summary>
		/// Retrieves a persisted policies from Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <returns>A list of policies by name from Ppdf.</returns>
		Task<Brisalia.ppdf.Contracts.PagedContract<Policy>> GetPolicies(RequestContext session);

		/// <summary>
		/// Retrieves a persistent Forms from Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <returns>A list of forms Ppdf</returns>
		Task<Brisalia.ppdf.Contracts.PagedContract<Form>> GetForms(RequestContext session);

		/// <summary>
		/// Creates a copy, version child, or branch of a document in Ppdf 1.0
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <param name="request">Any additional valid <see cref="CopyDocumentVersionRequest"/>'s to use</param>
		/// <returns>A copy, version child, or branch <see cref="Version"/></returns>
		Task<Version> CopyPDF(RequestContext session, CopyDocumentVersionRequest request);

		/// <summary>
		/// Creates a unique downloadable document form Ppdf
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <param name="document">The <see cref="UniqueDoc"/> to create</param>
		/// <param name="outputFile">An output file for the secured result</param>
		Task<HttpResponseMessage> CreateUnique(RequestContext session, UniqueDoc document, Stream outputFile);

		/// <summary>
		/// Gets the newest version (limited by a page <paramref name="page"/>) of each document in Ppdf 1.0. 
		/// </summary>
		/// <param name="session">Session object with auth credentials known to be valid</param>
		/// <param name="folderId">The specific folder whose documents to version against</param>
		/// <param name="page">A <see cref="Page"/> of documents to recieve</param>
		/// <returns>A PagedContract (Page) of VersionResults</returns>
		Task<Brisalia.ppdf.Contracts.PagedContract<Version>> GetMostRecentVersionsByFolderId(RequestContext session, Guid folderId, Brisalia.Auth.Contracts.Page page);


		/// <summary>
		///  Gets the version corresponding to hexId
		/// </summary>
		Task<Version> FindByVersionIdHex(RequestContext session, string versionIdHex);

		/// <summary>
		/// Returns one ProcessInfo per ProcessingStep. Dictionary keys are unique, so no step can
		/// report two entries.
		/// </summary>
		Task<Dictionary<ProcessingStep, ProcessInfo>> GetProgressInfo(RequestContext session, Guid id);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<Folder> GetFolderById(RequestContext session, Guid id);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<StaffUser> GetMyProfile(RequestContext session);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<PortalSettings> GetPortalSettings(RequestContext session);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<PortalSettings> SetPortalSettings(RequestContext session, PortalSettings portalSettings);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<List<Role>> GetRoles(RequestContext session);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<HttpResponseMessage> CreateStaffUser(RequestContext session, StaffUser staffUser);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<HttpResponseMessage> DeleteStaffUser(RequestContext session, Guid staffUserId);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<HttpResponseMessage> GetStaffUser(RequestContext session, Guid staffUserId);

		/// <param name="session">Session object with auth credentials known to be valid</param>
		Task<List<string>> GetTags(RequestContext session);
	}
}
