/*
 * Pins down the observable rules of the shared contract types. It covers the JSON shapes clients
 * read, flags and editions derived from account settings, and when DRM and access policies count
 * as present. It also covers column trimming, offline expiry, v1 to current form context mapping,
 * protection option text, watermark and result defaults, VBus action ids, and event naming after a
 * MessagePack round trip. Each test builds its values in memory, calls the contract's own members
 * or a serializer, and asserts on the result. No state is shared between tests, so they run in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brisalia.Auth.Contracts;
using Brisalia.Auth.Unlock.Contracts.Structures;
using Brisalia.Commons.Api;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Web.Contracts;
using Brisalia.ppdf.Contracts;
using Brisalia.Security.Contracts.VBUS.Activity;
using Brisalia.Security.Contracts.VBUS.Api;
using Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects;
using MessagePack;
using Newtonsoft.Json;
using NotificationService.Contracts;
using NotificationService.Contracts.Settings;
using NUnit.Framework;
using Account = Brisalia.ppdf.Contracts.Account;
using AccessPolicy = Brisalia.Auth.Contracts.AccessPolicy;
using Activity = Brisalia.Auth.Contracts.Activity;
using DocumentContext = Brisalia.Auth.Unlock.Contracts.Structures.DocumentContext;
using Version = Brisalia.ppdf.Contracts.Version;

namespace Brisalia.Tests.Contracts
{
    [TestFixture]
    public class ContractRulesTests
    {
        [Test]
        public void JsonShapesTheClientsReadAreKept()
        {
            // Deserializes literal JSON as a client writes it, so a renamed property or a changed
            // member type leaves the asserted value empty and fails the test.
            var paged = JsonConvert.DeserializeObject<Brisalia.Auth.Contracts.PagedContract<Reader>>(
                "{\"Results\":[{\"Id\":\"r1\",\"Username\":\"ann\"}],\"TotalRecords\":7}");
            Assert.That(paged.TotalRecords, Is.EqualTo(7));
            Assert.That(paged.Results.Single().Username, Is.EqualTo("ann"));

            // The login response nests a session object and an account list; the GUID strings must
            // bind to Guid members and the nested User must bind to an object with Email.
            var login = JsonConvert.DeserializeObject<ResponseResponse>(
                "{\"ServerHash\":\"hash\",\"ApiSession\":{\"Token\":\"6f9619ff-8b86-d011-b42d-00c04fc964ff\",\"Expiry\":\"2030-01-02T03:04:05Z\"}," +
                "\"Accounts\":[{\"Id\":\"0f8fad5b-d9cb-469f-a165-70867728950e\",\"Name\":\"acc\"}],\"User\":{\"Email\":\"a@b.c\"},\"Enforce2FA\":true}");
            Assert.That(login.ApiSession.Token, Is.EqualTo(new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff")));
            Assert.That(login.Accounts.Single().Id, Is.EqualTo(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e")));
            Assert.That(login.User.Email, Is.EqualTo("a@b.c"));
            Assert.That(login.Enforce2FA, Is.True);

            // The flag enum must be written as its name, not its number, and must read back to the
            // same value; the test checks both directions.
            var accountJson = JsonConvert.SerializeObject(new Account { SuperuserAccess = SuperuserAccess.Full });
            StringAssert.Contains("\"SuperuserAccess\":\"Full\"", accountJson);
            Assert.That(JsonConvert.DeserializeObject<Account>(accountJson).SuperuserAccess, Is.EqualTo(SuperuserAccess.Full));

            // With TypeNameHandling.Auto, Json.NET writes a $type only where the runtime type
            // differs from the declared one. The asserted $type on the event data shows that Data
            // is declared more loosely than PageLeftEventData, and its type and assembly name are
            // written. The same settings must be used for reading, or the cast of the read-back
            // data would fail.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            var events = new Brisalia.WebViewer.Contracts.DocumentAnalyticsEvents
            {
                Events = new List<Brisalia.WebViewer.Contracts.AnalyticsEvent>
                {
                    new Brisalia.WebViewer.Contracts.AnalyticsEvent { EventName = "PageLeft", Data = new Brisalia.WebViewer.Contracts.PageLeftEventData { Page = 3 } }
                }
            };
            var eventsJson = JsonConvert.SerializeObject(events, settings);
            StringAssert.Contains("\"$type\":\"Brisalia.WebViewer.Contracts.PageLeftEventData, Brisalia\"", eventsJson);
            var data = JsonConvert.DeserializeObject<Brisalia.WebViewer.Contracts.DocumentAnalyticsEvents>(eventsJson, settings).Events.Single().Data;
            Assert.That(((Brisalia.WebViewer.Contracts.PageLeftEventData)data).Page, Is.EqualTo(3));
        }

        /// <summary>
        /// Three boolean account settings become three flags. The setting OptionFloatingLoginForm
        /// maps to the flag UseFloatingForms, so setting and flag names do not always match.
        /// </summary>
        [Test]
        public void AccountFeaturesAndProductsAnswerForTheirSettings()
        {
            var features = new Account { VideoEnabled = true, OptionFloatingLoginForm = true, WvImageSlicingEnabled = true }.GetAccountFeatures();
            Assert.That(features, Is.EqualTo(AccountFeature.VideoEnabled | AccountFeature.UseFloatingForms | AccountFeature.WvImageSlicingEnabled));
            Assert.That(features.HasFeature(AccountFeature.UseFloatingForms), Is.True);
            Assert.That(features.HasFeature(AccountFeature.AudioEnabled), Is.False);

            // Type keys resolve to editions: the short key "ent" gives Enterprise, "professional"
            // gives Professional, "brisaliaOne" gives V1 and "trial" gives Standard.
            Assert.That(AccountProduct.GetAccountEditionByTypeKey("ent"), Is.EqualTo(Edition.Enterprise));
            Assert.That(AccountProduct.GetAccountEditionByTypeKey("professional"), Is.EqualTo(Edition.Professional));
            Assert.That(AccountProduct.GetAccountEditionByTypeKey("brisaliaOne"), Is.EqualTo(Edition.V1));
            Assert.That(AccountProduct.GetAccountEditionByTypeKey("trial"), Is.EqualTo(Edition.Standard));
            // The third argument lists DRM policy levels by lowercase name. "group" switches on
            // Group, and Document, which is not listed, stays off; annotation sharing is Off when
            // the constructor is not given one.
            var product = new AccountProduct(Edition.Professional, AccountFeature.DocumentLimitEnabled, new List<string> { "group" });
            Assert.That(product.IsDrmPolicyLevelEnabled(DrmPolicyLevel.Group), Is.True);
            Assert.That(product.IsDrmPolicyLevelEnabled(DrmPolicyLevel.Document), Is.False);
            Assert.That(product.HasFeature(AccountFeature.DocumentLimitEnabled), Is.True);
            Assert.That(product.HasFeature(AccountFeature.VideoEnabled), Is.False);
            Assert.That(product.AnnotationSharingType, Is.EqualTo(AnnotationSharingType.Off));
        }

        /// <summary>
        /// ConcurrentUsersLimit and Expiry count as a policy on their own. Print, open-count and
        /// location limits count only when the matching account feature is passed, so a
        /// neighbouring feature such as DocumentLimitEnabled is not enough for OpenLimit.
        /// </summary>
        [Test]
        public void DrmPolicyCountsPremiumLimitsOnlyWithTheirFeature()
        {
            Assert.That(new PeDrmPolicy().HasPolicy(AccountFeature.None, AnnotationSharingType.Off), Is.False);
            Assert.That(new PeDrmPolicy { ConcurrentUsersLimit = 2 }.HasPolicy(AccountFeature.None, AnnotationSharingType.Off), Is.True);
            Assert.That(new PeDrmPolicy { Expiry = new DateTime(2030, 1, 1) }.HasPolicy(AccountFeature.None, AnnotationSharingType.Off), Is.True);

            var printLimited = new PeDrmPolicy { PrintLimit = 3 };
            Assert.That(printLimited.HasPolicy(AccountFeature.None, AnnotationSharingType.Off), Is.False);
            Assert.That(printLimited.HasPolicy(AccountFeature.PrintingLimits, AnnotationSharingType.Off), Is.True);
            var openLimited = new PeDrmPolicy { OpenLimit = 3 };
            Assert.That(openLimited.HasPolicy(AccountFeature.DocumentLimitEnabled, AnnotationSharingType.Off), Is.False);
            Assert.That(openLimited.HasPolicy(AccountFeature.ContentOpenLimitEnabled, AnnotationSharingType.Off), Is.True);
            var located = new PeDrmPolicy { LocationPermits = "DE" };
            Assert.That(located.HasPolicy(AccountFeature.LocationRestrictionsEnabled, AnnotationSharingType.Off), Is.False);
            Assert.That(located.HasPolicy(AccountFeature.LocationPermitsEnabled, AnnotationSharingType.Off), Is.True);
            Assert.That(new PeDrmPolicy { RestrictedIpAddresses = "10.0.0.1" }.HasPolicy(AccountFeature.RestrictedIpAddresses, AnnotationSharingType.Off), Is.True);

            // Allowing annotation viewing counts as a policy under OnlyOwnAnnotations sharing but
            // not under GroupHierarchy.
            var annotations = new PeDrmPolicy { AllowAnnotationViewing = true };
            Assert.That(annotations.HasPolicy(AccountFeature.None, AnnotationSharingType.GroupHierarchy), Is.False);
            Assert.That(annotations.HasPolicy(AccountFeature.None, AnnotationSharingType.OnlyOwnAnnotations), Is.True);

            // The access policy wrapper adds fields of its own: with an empty inner DRM policy it
            // reports nothing, and setting ComputersMax to 1 is enough to report a policy.
            var policy = new PeAccessPolicy { Policy = new PeDrmPolicy() };
            Assert.That(policy.HasPolicy(AccountFeature.None, AnnotationSharingType.Off), Is.False);
            policy.ComputersMax = 1;
            Assert.That(policy.HasPolicy(AccountFeature.None, AnnotationSharingType.Off), Is.True);
        }

        /// <summary>
        /// The result yields no policies and no potential access while Levels is unset, even with
        /// Global, Groups and Reader filled. Once levels exist the order is global, then each
        /// group, then reader, then each level's assigned policy. A level without an assigned
        /// policy adds nothing, so two levels here give four policies, not five.
        /// </summary>
        [Test]
        public void AccessPoliciesComeOnlyWithALevel()
        {
            var global = new AccessPolicy { Name = "global" };
            var group = new AccessPolicy { Name = "group" };
            var reader = new AccessPolicy { Name = "reader" };
            var assigned = new AccessPolicy { Name = "assigned" };
            var result = new AccessPolicyResult { Global = global, Groups = new List<AccessPolicy> { group }, Reader = reader };
            Assert.That(result.HasPotentialAccess(), Is.False);
            Assert.That(result.GetAccessPolicies(), Is.Empty);

            result.Levels = new List<AccessPolicyLevel> { new AccessPolicyLevel { AssignedPolicy = assigned }, new AccessPolicyLevel() };
            Assert.That(result.HasPotentialAccess(), Is.True);
            Assert.That(result.GetAccessPolicies(), Is.EqualTo(new[] { global, group, reader, assigned }));
        }

        /// <summary>
        /// Every ValidationCode member must have a description key and no extra keys may exist, so
        /// adding an enum value without its text fails here.
        /// </summary>
        [Test]
        public void EveryValidationCodeHasItsText()
        {
            Assert.That(AuthConstants.ERROR_CODE_DESCRIPTIONS.Keys, Is.EquivalentTo(Enum.GetValues(typeof(ValidationCode))));
            Assert.That(AuthConstants.ERROR_CODE_DESCRIPTIONS[ValidationCode.CODE_BW5], Is.EqualTo("The user tried to login with an incorrect password."));
        }

        /// <summary>
        /// Trimming example: a 40-character DocCode becomes 25 characters and "docx" becomes "doc".
        /// A 500-character Message and a short ReaderName are kept whole, and a null SessionId
        /// stays null rather than becoming empty.
        /// </summary>
        [Test]
        public void ActivityIsTrimmedToTheDatabaseColumns()
        {
            var activity = new Activity { DocCode = new string('d', 40), ContentType = "docx", ReaderName = "ann", Message = new string('m', 500) };
            activity.TrimToDbMaxLengths();
            Assert.That(activity.DocCode, Is.EqualTo(new string('d', 25)));
            Assert.That(activity.ContentType, Is.EqualTo("doc"));
            Assert.That(activity.ReaderName, Is.EqualTo("ann"));
            Assert.That(activity.Message.Length, Is.EqualTo(500));
            Assert.That(activity.SessionId, Is.Null);
        }

        /// <summary>
        /// The duration is given in ticks. Null and negative values give no expiry, zero gives
        /// DateTime.MinValue, and TimeSpan.MaxValue ticks give DateTime.MaxValue rather than
        /// overflowing. Two days of ticks land about two days after the current UTC time, and the
        /// one-minute tolerance covers the time between the call and the check.
        /// </summary>
        [Test]
        public void OfflineExpiryFollowsTheDuration()
        {
            Assert.That(SocialDrmContentSettings.GetOfflineExpiryDate(null), Is.Null);
            Assert.That(SocialDrmContentSettings.GetOfflineExpiryDate(-1), Is.Null);
            Assert.That(SocialDrmContentSettings.GetOfflineExpiryDate(0), Is.EqualTo(DateTime.MinValue));
            Assert.That(SocialDrmContentSettings.GetOfflineExpiryDate(TimeSpan.MaxValue.Ticks), Is.EqualTo(DateTime.MaxValue));
            Assert.That(SocialDrmContentSettings.GetOfflineExpiryDate(TimeSpan.FromDays(2).Ticks),
                Is.EqualTo(DateTime.UtcNow.AddDays(2)).Within(TimeSpan.FromMinutes(1)));
        }

        /// <summary>
        /// Each id is paired with its internal id: version with 5 and session with 6. ReaderId is
        /// set but has no internal id, so its pair stays the default, with a null key and 0.
        /// </summary>
        [Test]
        public void ActivityInternalIdsChangedPairsEachIdWithItsInternalId()
        {
            var version = Guid.NewGuid();
            var changed = new ActivityInternalIdsChanged(
                new ActivityIds { VersionId = version, Session = "s1", ReaderId = "r1" },
                new ActivityInternalIds { VersionInternalId = 5, SessionInternalId = 6 });
            Assert.That(changed.Version, Is.EqualTo(new KeyValuePair<Guid, int>(version, 5)));
            Assert.That(changed.Session, Is.EqualTo(new KeyValuePair<string, int>("s1", 6)));
            Assert.That(changed.ReaderId, Is.EqualTo(new KeyValuePair<string, int>()));
        }

        /// <summary>
        /// The order of the JSON object's properties becomes the order of Sort: Username with 1,
        /// then AddedToGroup with -1. Lookups behave like a dictionary: an absent key is false for
        /// TryGetValue and ContainsKey and throws KeyNotFoundException from the indexer.
        /// </summary>
        [Test]
        public void SortDescriptorsKeepTheRequestedOrder()
        {
            var request = JsonConvert.DeserializeObject<GroupMembersRequest>("{\"Id\":\"g\",\"Sort\":{\"Username\":1,\"AddedToGroup\":-1}}");
            Assert.That(request.Sort.ToList(), Is.EqualTo(new[] { new KeyValuePair<string, int>("Username", 1), new KeyValuePair<string, int>("AddedToGroup", -1) }));
            Assert.That(request.Sort.TryGetValue("AddedToGroup", out var direction) && direction == -1, Is.True);
            Assert.That(request.Sort.ContainsKey("Id"), Is.False);
            Assert.Throws<KeyNotFoundException>(() => { var unused = request.Sort["Id"]; });
        }

        /// <summary>
        /// The version's document names that same version as its most recent active one, and the
        /// mapped context reports IsMostRecentVersion as true. The separately passed latest version
        /// supplies only MostRecentDocVersion ("DEF").
        /// </summary>
        [Test]
        public void FormSubmitContextMapsBetweenV1AndTheCurrentVersion()
        {
            var folderId = Guid.NewGuid();
            var formId = Guid.NewGuid();
            var version = new Version
            {
                Id = Guid.NewGuid(), DocCode = "ABC", Status = "active",
                Document = new Document { Id = Guid.NewGuid(), FolderId = folderId, Title = "Title", Type = FileFormatType.vid, Policy = new Policy { FormId = formId, CustomField = "cf" } }
            };
            version.Document.MostRecentActiveVersionId = version.Id;
            var latest = new Version { Id = Guid.NewGuid(), DocCode = "DEF" };
            var v1 = new Brisalia.ppdf.Contracts.v1_0.FormSubmitContext
            {
                AccountId = Guid.NewGuid(), ClientIpAddress = "10.1.1.1", FormSubmitType = FormSubmitType.Manual,
                Doc = new Brisalia.ppdf.Contracts.v1_0.Doc { UniqueDocCopyId = "copy" }
            };

            // Mapping up stamps contract version "5.3". UniqueDocCopyId moves from the v1 Doc onto
            // DocVersion, the vid file type becomes the ContentType text "vid", and FolderId
            // becomes a Folder object.
            var current = v1.MapToCurrentContractVersion(version, latest);
            Assert.That(current.Version, Is.EqualTo("5.3"));
            Assert.That(current.AccountId, Is.EqualTo(v1.AccountId));
            Assert.That(current.ClientIpAddress, Is.EqualTo("10.1.1.1"));
            Assert.That(current.IsMostRecentVersion, Is.True);
            Assert.That(current.DocVersion.DocCode, Is.EqualTo("ABC"));
            Assert.That(current.DocVersion.UniqueDocCopyId, Is.EqualTo("copy"));
            Assert.That(current.DocVersion.Doc.ContentType, Is.EqualTo("vid"));
            Assert.That(current.DocVersion.Doc.Folder.Id, Is.EqualTo(folderId));
            Assert.That(current.DocVersion.Doc.MostRecentDocVersion.DocCode, Is.EqualTo("DEF"));

            // Mapping back stamps "5.0" and flattens again. Title, custom field and form id come
            // from the document and its policy, the folder from FolderId, and UniqueDocCopyId
            // returns to the top level.
            var back = Brisalia.ppdf.Contracts.v1_0.FormSubmitContext.MapFromCurrentContractVersion(current);
            Assert.That(back.Version, Is.EqualTo("5.0"));
            Assert.That(back.AccountId, Is.EqualTo(v1.AccountId));
            Assert.That(back.UniqueDocCopyId, Is.EqualTo("copy"));
            Assert.That(back.Doc.DocCode, Is.EqualTo("ABC"));
            Assert.That(back.Doc.Title, Is.EqualTo("Title"));
            Assert.That(back.Doc.CustomField, Is.EqualTo("cf"));
            Assert.That(back.Form.Id, Is.EqualTo(formId));
            Assert.That(back.Folder.Id, Is.EqualTo(folderId));
            Assert.That(back.ClientIpAddress, Is.EqualTo("10.1.1.1"));

            // With the nested document cleared, mapping back still takes DocCode from DocVersion
            // instead of failing.
            current.DocVersion.Doc = null;
            Assert.That(Brisalia.ppdf.Contracts.v1_0.FormSubmitContext.MapFromCurrentContractVersion(current).Doc.DocCode, Is.EqualTo("ABC"));

            // A null FolderId maps to a null Folder, not to a folder with an empty id.
            version.Document.FolderId = null;
            Assert.That(v1.MapToCurrentContractVersion(version, latest).DocVersion.Doc.Folder, Is.Null);
        }

        /// <summary>
        /// A new form reports All. Reading parses the option text without regard to case, accepts
        /// ';' between names and drops unknown names, so "skipppdfprocessing; unknown" gives only
        /// SkipPpdfProcessing. "StoreOnly" alone reads back with both skip flags added.
        /// </summary>
        [Test]
        public void DocumentFormProtectionReadsAndWritesItsOptionText()
        {
            var form = new DocumentForm();
            Assert.That(form.Protection, Is.EqualTo(ProtectionOption.All));
            form.ProtectionOption = "skipppdfprocessing; unknown";
            Assert.That(form.Protection, Is.EqualTo(ProtectionOption.SkipPpdfProcessing));
            form.ProtectionOption = "StoreOnly";
            Assert.That(form.Protection, Is.EqualTo(ProtectionOption.StoreOnly | ProtectionOption.SkipPpdfProcessing | ProtectionOption.SkipWebViewerProcessing));

            // Writing joins flag names with commas. Any value containing StoreOnly is written as
            // "StoreOnly" alone, and All is written by name.
            form.Protection = ProtectionOption.SkipPpdfProcessing | ProtectionOption.SkipWebViewerProcessing;
            Assert.That(form.ProtectionOption, Is.EqualTo("SkipPpdfProcessing,SkipWebViewerProcessing"));
            form.Protection = ProtectionOption.StoreOnly | ProtectionOption.SkipPpdfProcessing;
            Assert.That(form.ProtectionOption, Is.EqualTo("StoreOnly"));
            form.Protection = ProtectionOption.All;
            Assert.That(form.ProtectionOption, Is.EqualTo("All"));
        }

        [Test]
        public void WatermarksAndFormResultsFollowTheirRules()
        {
            // Document processing time makes a true watermark in any letter case and through the
            // legacy constant on the injector watermark. Unlock time or no setting at all does
            // not.
            Assert.That(new Watermark { SetContentAt = "documentprocessingtime" }.IsTrueWatermark, Is.True);
            Assert.That(new Brisalia.ppdf.Contracts.Injector.Watermark { SetContentAt = Watermark.LEGACY_WATERMARK_SET_AT_DOCUMENT_PROCESSING_TIME }.IsTrueWatermark, Is.True);
            Assert.That(new Watermark { SetContentAt = Watermark.WATERMARK_SET_AT_DOCUMENT_UNLOCK_TIME }.IsTrueWatermark, Is.False);
            Assert.That(new Watermark().IsTrueWatermark, Is.False);
            // Only listed rotations are allowed: 45 is in the list and 30 is not.
            Assert.That(WatermarkRotation.AllowedRotations, Does.Contain(45).And.Not.Contain(30));

            // A new result defaults to not unlocking the document, carries version "5.0.0", and
            // has an empty token collection rather than null.
            var result = new FormSubmitResult();
            Assert.That(result.Result, Is.EqualTo(ResultAction.DoNotUnlockDocument));
            Assert.That(result.VersionNumber, Is.EqualTo("5.0.0"));
            Assert.That(result.TransactionTokens, Is.Empty);

            // A new challenge session expires KEY_CHALLENGE_RESPONSE_TIMEOUT_SECONDS after
            // creation; ten seconds of tolerance covers the gap between construction and the
            // check.
            var session = new ChallengeResponseSession(Guid.NewGuid(), Guid.NewGuid());
            Assert.That(session.Expiry, Is.EqualTo(DateTime.UtcNow.AddSeconds(ChallengeResponseSession.KEY_CHALLENGE_RESPONSE_TIMEOUT_SECONDS)).Within(TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// The service name is the interface name without its leading I, and VerifyCode has action
        /// index 2. Ids are looked up by method name, so two overloads of one name would share an
        /// id and fail the uniqueness check for that interface. The count of at least nine
        /// interfaces keeps the check from passing on an empty set.
        /// </summary>
        [Test]
        public void VBusServicesGiveTheirNameAndOneActionIdPerMethod()
        {
            Assert.That(ApiReflector.GetServiceName<IAccountService>(), Is.EqualTo("AccountService"));
            Assert.That(ApiReflector.GetActionIndex<ITwoFAService>(nameof(ITwoFAService.VerifyCode)), Is.EqualTo(2));
            var services = typeof(IAccountService).Assembly.GetTypes().Where(t => t.IsInterface && t.IsDefined(typeof(VBusRequestInterfaceAttribute))).ToList();
            Assert.That(services.Count, Is.GreaterThanOrEqualTo(9));
            foreach (var service in services)
            {
                var ids = service.GetMethods().Select(m => ApiReflector.GetActionIndex(service, m.Name)).ToList();
                Assert.That(ids, Is.Unique, service.Name);
            }
        }

        /// <summary>
        /// The event is serialized as its base Event type, so MessagePack union data must bring
        /// back a DocumentProcessedEvent. Its name must be one of the names EventSettings lists,
        /// while a staff login event's name is not in that list.
        /// </summary>
        [Test]
        public void NotificationEventsAreNamedAsEventSettingsListThem()
        {
            var processInfo = new Dictionary<ProcessingStep, ProcessInfo> { { ProcessingStep.ConvertToPdf, new ProcessInfo { TaskId = "t1", Progress = 50 } } };
            Event posted = new DocumentProcessedEvent { Context = new DocumentContext { ProcessInfo = processInfo } };
            var received = MessagePackSerializer.Deserialize<Event>(MessagePackSerializer.Serialize(posted));
            var settings = new EventSettings { Events = new List<string> { "DocumentProcessedEvent", "UserAccessDeniedEvent" } };
            Assert.That(settings.Events, Does.Contain(received.GetName()));
            Assert.That(settings.Events, Does.Not.Contain(new StaffUserLoginEvent().GetName()));

            // The dictionary set as ProcessInfo comes back as JSON text in ProcessInfoString,
            // keyed by ProcessingStep, with task id and progress intact.
            var context = ((DocumentEvent)received).Context;
            var parsed = JsonConvert.DeserializeObject<Dictionary<ProcessingStep, ProcessInfo>>(context.ProcessInfoString);
            Assert.That(parsed[ProcessingStep.ConvertToPdf].TaskId, Is.EqualTo("t1"));
            Assert.That(parsed[ProcessingStep.ConvertToPdf].Progress, Is.EqualTo(50));
        }
    }
}
