/*
 * Runs ToZENDENIA.exe as a separate process through Service.Run and checks its exit code, its log
 * and the result archives it writes. Each test first saves a configuration, sometimes under a
 * different user, or changes a local setting such as the service URL or MaxSize. Exit codes seen
 * here are 0 for success, -2 when nothing answers at the service URL, -3 for an error answer and
 * -5 for a file over MaxSize. Results land either in a -o path or in the folder returned by
 * SaveConfig, and a name that is taken gets "(1)" added.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace ZENDENIA.Tests
{
    [Collection("service")]
    public class ToZendeniaTests
    {
        readonly Service service;

        public ToZendeniaTests(Service service)
        {
            this.service = service;
            service.Install();
        }

        /// <summary>
        /// Single() throws unless the archive has exactly one entry, so this also checks the
        /// archive's shape. WelleVikTests reuses it.
        /// </summary>
        public static string Summary(string zip)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            using (StreamReader r = new StreamReader(archive.Entries.Single().Open()))
            {
                return r.ReadToEnd();
            }
        }

        [Fact]
        public void HelpPrintsUsage()
        {
            string output;
            Assert.Equal(0, Service.Run("ToZENDENIA.exe", "-h", out output));
            Assert.Contains("=> ToZENDENIA.exe Configuration RINEX_file", output);
        }

        [Fact]
        public void SubmitSavesResultsToOutput()
        {
            Service.SaveConfig("tz", "ALICE", true);
            string site = Service.Rinex("algo.19o");
            // Both names are deleted first so that files left by an earlier run cannot change
            // which name is taken.
            string output = Path.Combine(Path.GetTempPath(), "zendenia-tests", "algo-results.zip");
            string renamed = Path.Combine(Path.GetTempPath(), "zendenia-tests", "algo-results(1).zip");
            File.Delete(output);
            File.Delete(renamed);

            string log;
            // -o sets the output path, and -v makes the log include the "Uploading" line checked
            // below.
            Assert.Equal(0, Service.Run("ToZENDENIA.exe", "tz " + site + " -o " + output + " -v", out log));
            Assert.Contains("Uploading algo.19o", log);
            string summary = Summary(output);
            Assert.Contains("user_name: ALICE", summary);
            // The summary must report the uploaded file's exact byte size.
            Assert.Contains("file: algo.19o (" + new FileInfo(site).Length + " bytes)", summary);

            // an output file that is taken stays, unless -overwrite
            Assert.Equal(0, Service.Run("ToZENDENIA.exe", "tz " + site + " -o " + output, out log));
            // The second run, without -overwrite, must leave the first archive unchanged and write
            // its results to the "(1)" name.
            Assert.Equal(summary, Summary(output));
            Assert.Contains("user_name: ALICE", Summary(renamed));
        }

        [Fact]
        public void FileAloneUsesDefaultConfiguration()
        {
            // With only a file argument, the results must land in the default configuration's
            // folder.
            string folder = Service.SaveConfig("default", "ALICE", true);
            string log;
            Assert.Equal(0, Service.Run("ToZENDENIA.exe", Service.Rinex("algo.19o"), out log));
            Assert.Single(Directory.GetFiles(folder));
        }

        [Fact]
        public void ResultsGoToConfigurationFolderRenamedUnlessOverwrite()
        {
            string folder = Service.SaveConfig("tz", "ALICE", true);
            string site = Service.Rinex("algo.19o");
            string log;
            // The first two runs give the base name and then "(1)". The third run uses -overwrite,
            // so it replaces a file instead of adding "(2)", and exactly two names remain.
            for (int i = 0; i < 2; i++) Assert.Equal(0, Service.Run("ToZENDENIA.exe", "tz " + site, out log));
            Assert.Equal(0, Service.Run("ToZENDENIA.exe", "tz " + site + " -overwrite", out log));

            // The names are sorted so the comparison does not depend on the order GetFiles
            // returns.
            Assert.Equal(new[] { "algo_algo.19o_static_csrs(1).zip", "algo_algo.19o_static_csrs.zip" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray());
        }

        [Fact]
        public void ResultsAreAwaitedWhileProcessing()
        {
            string folder = Service.SaveConfig("tz", "ALICE", true);
            // A Service started with "--delay 1" is alive for this block, and the verbose log must
            // show the tool polling for status.
            using (Service slow = new Service("--delay 1"))
            {
                string log;
                Assert.Equal(0, Service.Run("ToZENDENIA.exe", "tz " + Service.Rinex("algo.19o") + " -v", out log));
                Assert.Contains("Checking status", log);
                Assert.Single(Directory.GetFiles(folder));
            }
        }

        [Fact]
        public void ServiceDownGivesMinus2()
        {
            Service.SaveConfig("tz", "ALICE", true);
            // The service URL points at a port from FreePort, so the connection fails and the exit
            // code is -2.
            Service.SetLocal("CSRS-PPPurl", "http://127.0.0.1:" + Service.FreePort());
            string log;
            Assert.Equal(-2, Service.Run("ToZENDENIA.exe", "tz " + Service.Rinex("algo.19o"), out log));
        }

        [Fact]
        public void FileOverMaxSizeGivesMinus5()
        {
            Service.SaveConfig("tz", "ALICE", true);
            // A MaxSize of 0 puts any non-empty file over the limit.
            Service.SetLocal("MaxSize", 0);
            string log;
            Assert.Equal(-5, Service.Run("ToZENDENIA.exe", "tz " + Service.Rinex("algo.19o"), out log));
        }

        [Fact]
        public void ErrorAnswerGivesMinus3()
        {
            // Under user MALLORY the service answers with an error, so the exit code is -3 and no
            // file is written.
            string folder = Service.SaveConfig("tz", "MALLORY", true);
            string log;
            Assert.Equal(-3, Service.Run("ToZENDENIA.exe", "tz " + Service.Rinex("algo.19o"), out log));
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void ProxySavedByWelleVikCarriesRequests()
        {
            string folder = Service.SaveConfig("tz", "ALICE", true);
            using (ForwardProxy forward = new ForwardProxy(service, "carol", "s3cret"))
            {
                Service.SetUser("UseProxy", 1);
                Service.SetUser("ProxyAddr", "127.0.0.1");
                Service.SetUser("ProxyPort", forward.Port.ToString());
                Service.SetUser("ProxyUser", "carol");
                // The password is stored in the form produced by WelleVik.Program.Protect, so
                // ToZENDENIA must read that form to log in to the proxy.
                Service.SetUser("ProxyPw", WelleVik.Program.Protect("s3cret"));
                string log;
                Assert.Equal(0, Service.Run("ToZENDENIA.exe", "tz " + Service.Rinex("algo.19o"), out log));
                Assert.Single(Directory.GetFiles(folder));
                // The upload itself must have gone through the proxy.
                Assert.Contains("POST /submit", forward.Passed);
            }
        }
    }
}
