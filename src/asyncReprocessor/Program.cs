/*
 * Logs in to the ppdf server, then requests a reprocess of each configured folder and then of each
 * version id, one at a time with a pause after each. A failed request is logged and skipped; any
 * other error ends the run with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brisalia.ppdf.Client;
using Brisalia.ppdf.Contracts;

namespace asyncReprocessor
{
    class Program
    {
        static int Main()
        {
            using (var logger = new Logger())
            {
                try
                {
                    Config.Parse();
                    using (var client = new Client(Config.PpdfUrl))
                    {
                        // GetAwaiter().GetResult() blocks on the login and rethrows its own
                        // exception, not an AggregateException, so the catch below logs its real
                        // message.
                        var login = client.PpdfLogin(new Credentials { Login = Config.Username, Password = Config.Password }).GetAwaiter().GetResult();
                        // Without a configured AccountId the login's first account is used; First
                        // throws if the login returns none, which ends the run with 1.
                        var session = new RequestContext { SessionToken = login.ApiSession.Token, AccountToken = Config.AccountId ?? login.Accounts.First().Id };
                        Log(logger, $"Logged in to {Config.PpdfUrl} as {Config.Username}, account {session.AccountToken}");

                        foreach (var folderId in Config.FolderIds)
                        {
                            Reprocess(client, session, logger, new ReprocessContext { FolderId = folderId }, $"folder {folderId}");
                        }

                        // The file is read lazily while versions are processed: blank lines are
                        // skipped, and a line that is not a GUID throws at that point, after the
                        // earlier versions were already sent.
                        IEnumerable<Guid> versionIds = Config.VersionIdSource == null
                            ? Config.VersionIds
                            : File.ReadLines(Config.VersionIdSource).Where(line => !string.IsNullOrWhiteSpace(line)).Select(line => Guid.Parse(line.Trim()));
                        foreach (var version in versionIds.Select(id => new VersionForReprocess(id)))
                        {
                            version.Status = Reprocess(client, session, logger, new ReprocessContext { VersionId = version.Id }, $"version {version.Id}");
                        }
                    }
                    return 0;
                }
                catch (Exception e)
                {
                    logger.LogLine($"Error: {e.Message}");
                    Console.Error.WriteLine($"Error: {e.Message}");
                    return 1;
                }
            }
        }

        private static ReprocessStatus Reprocess(Client client, RequestContext session, Logger logger, ReprocessContext context, string target)
        {
            // Both content-type options are copied from Config onto every request, folder or
            // version alike.
            context.SetPoliciesForContentType = Config.AllContentPolicies;
            context.RestritProcessingForContentType = Config.DocTypesToProcess;
            var status = ReprocessStatus.Requested;
            try
            {
                client.Reprocess(session, context).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                status = ReprocessStatus.Failed;
                Log(logger, $"Reprocess {target} failed: {e.Message}");
            }
            Log(logger, $"Reprocess {target}: {status}");
            // The pause follows every request, failed or not: with PauseInSeconds 5, three
            // versions take at least 15 s.
            Thread.Sleep(TimeSpan.FromSeconds(Config.PauseInSeconds));
            return status;
        }

        private static void Log(Logger logger, string message)
        {
            logger.LogLine(message);
            Console.WriteLine(message);
        }
    }
}
