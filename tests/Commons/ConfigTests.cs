/*
 * Covers the configuration layer: properties files chained up parent folders, typed value parsing,
 * escape handling, the watchdog channel lookup, app.config read through a second AppDomain, XML,
 * class, mapped and overridable providers, AWS placeholder replacement, console prompting,
 * properties merging, config XML editing and JS language bundles. Several tests change
 * process-wide state (culture, current directory, environment variables, console streams) and put
 * it back in finally blocks. That is why the fixture is NonParallelizable. SetUp gives each test
 * its own empty temp folder, and TearDown deletes it with everything inside.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Amazon.SecretsManager;
using Brisalia.Commons.AWSSecrets;
using Brisalia.Commons.Config;
using Brisalia.Commons.Database;
using Brisalia.Commons.Web;
using NUnit.Framework;

namespace Brisalia.Tests.Commons
{
    [TestFixture, NonParallelizable]
    public class ConfigTests
    {
        /// <summary>
        /// A unique folder per test run, so files written by one test are never seen by another;
        /// the "N" format gives the Guid without dashes.
        /// </summary>
        private string _folder;

        [SetUp]
        public void SetUp()
        {
            _folder = Path.Combine(Path.GetTempPath(), "commons-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Creates any missing parent folders first, so nested relative paths such as
        /// "app/config/env.properties" work. Returns the full path for handing to the providers.
        /// </summary>
        private string Write(string relativePath, string text)
        {
            var path = Path.Combine(_folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// An in-memory provider whose missing keys return null, the absent-value signal the
        /// wrapping providers are tested against.
        /// </summary>
        private class Provider : IPropertiesProvider
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public string GetProperty(string key) => Values.TryGetValue(key, out var value) ? value : null;
            public IEnumerable<string> Keys => Values.Keys;
        }

        [Test]
        public void ReadsChainOfPropertiesFilesAndTypedValues()
        {
            // The root of the chain. Keys not redefined lower down (url, list, flag, ratio) must
            // come from here. The empty entry between b and c in list is expected to be dropped by
            // GetValueList.
            Write("env.properties", "# parent\nport = 80\nurl = http://parent/\nlist = a, b,,c\nflag = true\nratio = 0.5\n");
            Write("app/config/app.properties", "name = \"quoted value\"\nempty =\n");
            // Starting from this file, the provider must also read app.properties beside it and
            // env.properties two folders up. The nearer file wins, so port resolves to 8080 rather
            // than 80.
            var file = Write("app/config/env.properties", "port = 8080\njson = {\"A\":3}\n");

            var provider = FolderChainedPropertiesProvider.GetPropertiesProvider(file);
            var parser = new PropertiesParser(provider);

            Assert.AreEqual(8080, parser.GetIntValue("port"));
            Assert.AreEqual("quoted value", parser.GetValue("name"));
            // "empty =" gives an empty value, and GetValue returns the default for it just as it
            // would for a missing key.
            Assert.AreEqual("fallback", parser.GetValue("empty", "fallback"));
            Assert.AreEqual(new Uri("http://parent/"), parser.GetUriValue("url"));
            CollectionAssert.AreEqual(new[] { "a", "b", "c" }, parser.GetValueList("list"));
            Assert.IsTrue(parser.GetBooleanValue("flag"));
            Assert.AreEqual(3, parser.GetJsonValue<Dictionary<string, int>>("json")["A"]);
            Assert.AreEqual("8080", provider.ToDictionary()["port"]);
            Assert.Throws<KeyNotFoundException>(() => parser.GetValue("missing", throwWhenNotPresent: true));
            // A value that is not valid JSON for the target type surfaces as KeyNotFoundException,
            // as asserted, not as a JSON parse error.
            Assert.Throws<KeyNotFoundException>(() => parser.GetJsonValue<int[]>("name"));
            // The constructor with explicit file names throws when none of them exists in the
            // given folder.
            Assert.Throws<FileNotFoundException>(() => new FolderChainedPropertiesProvider(Path.Combine(_folder, "app"), new[] { "none.properties" }));
            // The folder app/missing does not exist, yet the lookup still climbs to the root
            // env.properties and finds port 80.
            Assert.AreEqual("80", FolderChainedPropertiesProvider.GetPropertiesProvider(Path.Combine(_folder, "app/missing/env.properties")).GetProperty("port"));

            var culture = Thread.CurrentThread.CurrentCulture;
            var directory = Environment.CurrentDirectory;
            try
            {
                // German culture uses a comma as the decimal separator, so reading "0.5" as 0.5
                // shows GetDoubleValue does not depend on the thread culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.AreEqual(0.5, parser.GetDoubleValue("ratio"));
                Environment.CurrentDirectory = _folder;
                // A relative path is resolved against the current directory, which was just
                // pointed at the test folder.
                Assert.AreEqual("8080", FolderChainedPropertiesProvider.GetPropertiesProvider("app/config/env.properties").GetProperty("port"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Environment.CurrentDirectory = directory;
            }
        }

        [Test]
        public void ParsesEscapesOnlyWhenAsked()
        {
            // A single-quoted value containing a backslash-t sequence, followed by a commented-out
            // assignment.
            var text = Encoding.UTF8.GetBytes("text = 'a\\tb'\n#x = 1\n");
            // Passing true decodes the escape into a real tab; the default call below keeps the
            // backslash and the t as two characters.
            Assert.AreEqual("a\tb", PropertiesConfigurationPropertiesProvider.FromPropertiesStream(new MemoryStream(text), true).GetProperty("text"));
            var plain = PropertiesConfigurationPropertiesProvider.FromPropertiesStream(new MemoryStream(text));
            Assert.AreEqual("a\\tb", plain.GetProperty("text"));
            // Comment lines produce no key, even one that looks like an assignment.
            Assert.IsNull(plain.GetProperty("#x"));
        }

        [Test]
        public void WatchdogChannelFindsPropertiesThroughUserProfile()
        {
            var previous = Environment.GetEnvironmentVariable("USERPROFILE");
            try
            {
                // Redirects the user profile so the channel lookup finds .bad.properties in the
                // test folder. The previous value is restored in finally.
                Environment.SetEnvironmentVariable("USERPROFILE", _folder);
                Write(".bad.properties", "channel = " + Path.Combine(_folder, "channel"));
                // The chain the lookup follows: .bad.properties names the channel folder,
                // channel.properties names the repository folder inside it, and the app's
                // env.properties sits in a subfolder named after the app.
                Write("channel/channel.properties", "cfg.repository = repo");
                Write("channel/repo/myapp/env.properties", "key = from channel");

                var provider = FolderChainedPropertiesProvider.GetPropertiesProviderForWatchdogChannel("BADDOG", "myapp");

                Assert.AreEqual("from channel", provider.GetProperty("key"));
                // An app with no folder in the repository is rejected with ArgumentException.
                Assert.Throws<ArgumentException>(() => FolderChainedPropertiesProvider.GetPropertiesFileForWatchdogChannel("BADDOG", "other"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("USERPROFILE", previous);
            }
        }

        [Test]
        public void ReadsAppConfigThroughConfigurationManager()
        {
            var config = Write("test.config", "<configuration><appSettings><add key=\"user\" value=\"ann\"/></appSettings>" +
                "<connectionStrings><add name=\"db\" connectionString=\"Server=x\"/></connectionStrings></configuration>");
            // ConfigurationManager reads the config file of its own AppDomain. A fresh domain with
            // ConfigurationFile set is used to make it read this file. ApplicationBase stays the
            // current base directory so the test assemblies can still be loaded there.
            var domain = AppDomain.CreateDomain("config", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // The two domains share no objects, so the callback is a static method and the
                // result crosses back as a string via SetData/GetData.
                domain.DoCallBack(ReadConfiguration);
                // The expected string is the app setting, then the connection string, then Keys.
                // Keys lists only the appSettings key, even though "db" can be read.
                Assert.AreEqual("ann|Server=x|user", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadConfiguration()
        {
            // The set names the connection strings that become readable as properties.
            var provider = new ConfigurationManagerPropertiesProvider(new HashSet<string> { "db" });
            AppDomain.CurrentDomain.SetData("result", provider.GetProperty("user") + "|" + provider.GetProperty("db") + "|" + string.Join(",", provider.Keys));
        }

        /// <summary>
        /// The test expects UserName under "app.user.name" and the Port field under plain "port";
        /// it makes no other claims about the prefix.
        /// </summary>
        [Prefix("app.")]
        private class Settings
        {
            public string UserName { get; set; } = "bob";
            public int Port = 42;
        }

        [Test]
        public void ReadsXmlObjectAliasAndOverridableKeys()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<configuration><appSettings><add key=\"a\" value=\"app\"/><add key=\"b\" value=\"2\"/></appSettings>" +
                "<connectionStrings><add name=\"a\" connectionString=\"conn\"/></connectionStrings></configuration>");
            var xml = new XmlConfigurationPropertiesProvider(doc);
            // "a" appears both in appSettings and in connectionStrings; the connection string
            // value is the one returned.
            Assert.AreEqual("conn", xml.GetProperty("a"));
            // The duplicate name appears once in Keys.
            CollectionAssert.AreEquivalent(new[] { "a", "b" }, xml.Keys);

            var settings = new ClassPropertiesProvider<Settings>(new Settings());
            Assert.AreEqual("bob", settings.GetProperty("app.user.name"));
            Assert.AreEqual("42", settings.GetProperty("port"));
            Assert.IsNull(settings.GetProperty("app.none"));
            // A null property value gives null, not an empty string.
            Assert.IsNull(new ClassPropertiesProvider<Settings>(new Settings { UserName = null }).GetProperty("app.user.name"));

            var values = new Provider();
            values.Values["old.key"] = "legacy";
            values.Values["db.timeout"] = "30";
            values.Values["timeout"] = "10";
            // Maps the alias new.key to the stored key old.key; Keys is expected to contain both
            // names.
            var mapped = new MappedPropertiesProvider(values, new Dictionary<string, string> { { "new.key", "old.key" } });
            Assert.AreEqual("legacy", mapped.GetProperty("new.key"));
            CollectionAssert.IsSupersetOf(mapped.Keys, new[] { "new.key", "old.key" });

            var overridable = new OverridablePropertiesProvider(values);
            // Neither full key exists. The expected values show a fallback to shorter
            // dot-separated suffixes: "service.db.timeout" finds "db.timeout", and
            // "service.x.timeout" finds "timeout".
            Assert.AreEqual("30", overridable.GetProperty("service.db.timeout"));
            Assert.AreEqual("10", overridable.GetProperty("service.x.timeout"));
            Assert.IsNull(overridable.GetProperty("service.none"));
        }

        [Test]
        public void ReplacesAwsPlaceholdersWithSecretsKeptOnThisMachine()
        {
            // A local secret file named after the secret id. Its JSON fields are the names used
            // after "%" in the placeholders.
            Write("secrets/db-secret.json", "{\"user\":\"sa\",\"password\":\"p@ss\"}");
            var previous = Environment.GetEnvironmentVariable(AmazonSecretsManagerClient.SecretsFolderVariable);
            try
            {
                // Points the secrets client at the local folder so the secret is read from the
                // file written above.
                Environment.SetEnvironmentVariable(AmazonSecretsManagerClient.SecretsFolderVariable, Path.Combine(_folder, "secrets"));
                var values = new Provider();
                values.Values["aws.region"] = "eu-west-1";
                // Placeholders have the form $aws:<secret>%<field>$; two of them sit in one value
                // and both must be replaced.
                values.Values["db"] = "User=$aws:db-secret%user$;Password=$aws:db-secret%password$;";
                values.Values["other"] = "$aws:missing%x$";

                var secrets = new SecretPropertiesProvider(values);

                Assert.AreEqual("User=sa;Password=p@ss;", secrets.GetProperty("db"));
                File.Delete(Path.Combine(_folder, "secrets/db-secret.json"));
                // The file is gone, yet the same text comes back, so the secret read on the first
                // call is cached by this provider instance.
                Assert.AreEqual("User=sa;Password=p@ss;", secrets.GetProperty("db"), "a secret is read once");
                Assert.That(() => secrets.GetProperty("other"), Throws.InstanceOf<Amazon.SecretsManager.Model.ResourceNotFoundException>());
                values.Values.Remove("aws.region");
                // Without aws.region the placeholders are left in the value unchanged.
                Assert.AreEqual(values.Values["db"], new SecretPropertiesProvider(values).GetProperty("db"));
                // A token without the "%" separator is rejected.
                Assert.Throws<ArgumentException>(() => AwsTokenReplacer.ListAwsTokens("$aws:nopercent$"));
            }
            finally
            {
                Environment.SetEnvironmentVariable(AmazonSecretsManagerClient.SecretsFolderVariable, previous);
            }
        }

        [Test]
        public void AsksOnConsoleForMissingPropertiesOnlyInInteractiveMode()
        {
            var values = new Provider();
            values.Values["known"] = "k";
            var properties = new[]
            {
                new Property { Key = "required", Label = "Required one", IsRequired = true },
                new Property { Key = "optional", IsRequired = false }
            };
            var interactive = new InteractivePropertiesProvider(values);
            // In the default non-interactive mode a missing required property throws instead of
            // prompting.
            Assert.Throws<RequiredPropertyNotFoundException>(() => interactive.AskForProperties(properties, p => { }));

            var input = Console.In;
            var output = Console.Out;
            var written = new StringWriter();
            try
            {
                // Scripted answers. The first empty line answers "required", which is then asked
                // again and gets "entered". The second empty line leaves "optional" empty. "known"
                // is already set, so it is never asked for.
                Console.SetIn(new StringReader("\nentered\n\n"));
                Console.SetOut(written);
                interactive.InteractiveMode = true;
                string result = null;
                // Reading "required" twice returns the same answer without prompting again, giving
                // "k,entered,,entered".
                interactive.AskForProperties(properties, p => result = p.GetProperty("known") + "," + p.GetProperty("required") + "," + p.GetProperty("optional") + "," + p.GetProperty("required"));
                Assert.AreEqual("k,entered,,entered", result);
                // The prompt shows the Label in quotes and marks required properties.
                StringAssert.Contains("\"Required one\" (required)", written.ToString());
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
        }

        [Test]
        public void MergesPropertiesKeepingComments()
        {
            var merger = new ConfigAndPropertiesMerger();
            merger.ExpandFromProperties(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("# header\na = 1 # note\n\nb = 2\n"))));
            // With overrideExistingValues false, b keeps 2 from the first stream. Its trailing
            // comment "# kept" is still carried into the output, on its own line.
            merger.ExpandFromProperties(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("b = 3 # kept\nc = 4\n"))), overrideExistingValues: false);
            // Expand overrides a but keeps its inline comment " # note".
            merger.Expand(new Dictionary<string, string> { { "a", "9" } });

            var output = new MemoryStream();
            var writer = new StreamWriter(output);
            merger.WriteToStream(writer);
            writer.Flush();

            // The header comment, the blank line and line order are preserved, and the output has
            // no trailing newline.
            Assert.AreEqual("# header\na = 9 # note\n\nb = 2\n # kept\nc = 4", Encoding.UTF8.GetString(output.ToArray()));
            // A non-comment line without "=" is a FormatException.
            Assert.Throws<FormatException>(() => merger.ExpandFromProperties(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("no assignment")))));
            // The merger holds no watchdog key, so the run mode is not Watchdog.
            Assert.AreNotEqual(RunMode.Watchdog, AppRunMode.Get(merger));
        }

        [Test]
        public void SetsValuesInAppAndWebConfig()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<configuration><system.web><compilation debug=\"true\"/></system.web><appSettings><add key=\"k\" value=\"v\"/></appSettings></configuration>");

            // A key containing an apostrophe checks that setting and reading by key still work
            // when the key holds a quote character.
            doc.SetAppSettings("it's", "new");
            doc.SetConnectionString("Server=y");
            // SetConfigurationProperty only changes an existing appSettings key; an absent key
            // throws, as asserted below.
            doc.SetConfigurationProperty("k", "patched");
            doc.RemoveWebAppDebugAttribute();

            Assert.AreEqual("new", doc.GetAppSettings("it's"));
            Assert.AreEqual("Server=y", doc.GetConnectionString());
            Assert.AreEqual("patched", doc.GetAppSettings("k"));
            // RemoveWebAppDebugAttribute deletes the debug attribute but leaves the compilation
            // element.
            Assert.IsNull(doc.SelectSingleNode("/configuration/system.web/compilation/@debug"));
            Assert.Throws<ArgumentException>(() => doc.SetConfigurationProperty("absent", "x"));
        }

        [Test]
        public void FlattensJsLanguageBundles()
        {
            var provider = new JsLanguageProvider();
            // The bundle must be a Localization.addMessages call with a language and an object.
            // Nested objects flatten to dotted keys, and the number 1 becomes the string "1".
            provider.ExpandFromJs(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(
                "Localization.addMessages(\"en\", {\n  \"common\": { \"ok\": \"Ok then\", \"nested\": { \"n\": 1 } },\n  \"title\": \"Hello world\"\n});"))));

            var dictionary = provider.ToDictionary();
            Assert.AreEqual("Ok then", dictionary["common.ok"]);
            Assert.AreEqual("1", dictionary["common.nested.n"]);
            Assert.AreEqual("Hello world", dictionary["title"]);
            // The bundle is written back as the call's argument list, beginning with the language
            // and a compact JSON object.
            StringAssert.StartsWith("(\"en\",{", provider.GetAsJsWithLanguageKey());
            // The same call without the "Localization." prefix is rejected as a FormatException.
            Assert.Throws<FormatException>(() => provider.ExpandFromJs(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("addMessages(\"de\", {\"x\":\"y\"})")))));
        }
    }
}
