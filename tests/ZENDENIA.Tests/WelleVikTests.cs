/*
 * Runs WelleVik.exe as a separate process with the "wv" configuration and RINEX files, checking
 * exit codes and the result files. Each constructor marks ALICE as the validated user and saves a
 * fresh "wv" configuration. The tests cover success (0), a missing file (-1), an unreachable
 * service (-2), an error answer (-3), a missing download folder (-4), an archive over MaxSize (-5)
 * and too many files (-7).
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace ZENDENIA.Tests
{
    // mono WelleVik.exe CONFIG FILE... with a validated user: no dialog, straight to the service
    [Collection("service")]
    public class WelleVikTests
    {
        /// <summary>
        /// This is the download folder returned when "wv" is saved; it is reset for every test.
        /// </summary>
        readonly string folder;

        public WelleVikTests(Service service)
        {
            service.Install();
            Service.SetUser("User", "ALICE");
            Service.SetUser("Validated", "true");
            folder = Service.SaveConfig("wv", "ALICE", true);
        }

        [Fact]
        public void TwoRinexFilesAreZippedSentAndResultsSaved()
        {
            string log;
            Assert.Equal(0, Service.Run("WelleVik.exe", "wv " + Service.Rinex("nrc1.19o") + " " + Service.Rinex("nrc2.19o"), out log));

            string results = Directory.GetFiles(folder).Single();
            // The files are zipped into an archive named after the first file, and the results
            // name is built from the first file's name and that archive's name.
            Assert.Equal("nrc1_nrc1.zip_static_csrs.zip", Path.GetFileName(results));
            string summary = ToZendeniaTests.Summary(results);
            Assert.Contains("entry: nrc1.19o", summary);
            Assert.Contains("entry: nrc2.19o", summary);
        }

        [Fact]
        public void OutputTakenIsKeptAndResultsRenamed()
        {
            string output = Path.Combine(folder, "out.zip");
            File.WriteAllText(output, "taken");
            string log;
            Assert.Equal(0, Service.Run("WelleVik.exe", "wv " + Service.Rinex("nrc1.19o") + " -o " + output, out log));
            Assert.Equal("taken", File.ReadAllText(output));
            // The summary names nrc1.zip, which shows that even a single file is zipped before it
            // is sent.
            Assert.Contains("file: nrc1.zip", ToZendeniaTests.Summary(Path.Combine(folder, "out(1).zip")));
        }

        [Fact]
        public void MissingFileShowsMessageAndGivesMinus1()
        {
            string log;
            Assert.Equal(-1, Service.Run("WelleVik.exe", "wv " + Service.Rinex("nrc1.19o") + ".gone", out log, "nrc1.19o.gone"));
        }

        [Fact]
        public void MissingDownloadFolderShowsMessageAndGivesMinus4()
        {
            // With the download folder removed, saving the results fails and the exit code is -4.
            Directory.Delete(folder);
            string log;
            Assert.Equal(-4, Service.Run("WelleVik.exe", "wv " + Service.Rinex("nrc1.19o"), out log, "Download failed"));
        }

        [Fact]
        public void FiveFilesAreRefusedWhenResultsAreDownloaded()
        {
            // The "wv" configuration is saved with true in the constructor. Under it, five files
            // are refused with -7.
            string files = string.Join(" ", Enumerable.Range(1, 5).Select(i => Service.Rinex("site" + i + ".19o")));
            string log;
            Assert.Equal(-7, Service.Run("WelleVik.exe", "wv " + files, out log, "Too many files"));
        }

        [Fact]
        public void ServiceDownShowsMessageAndGivesMinus2()
        {
            Service.SetLocal("CSRS-PPPurl", "http://127.0.0.1:" + Service.FreePort());
            string log;
            Assert.Equal(-2, Service.Run("WelleVik.exe", "wv " + Service.Rinex("nrc1.19o"), out log, "Web service not available"));
        }

        [Fact]
        public void ErrorAnswerShowsCommErrorAndGivesMinus3()
        {
            // The configuration is saved again under MALLORY, but the field still points at the
            // constructor's folder, which must stay empty.
            Service.SaveConfig("wv", "MALLORY", true);
            string log;
            Assert.Equal(-3, Service.Run("WelleVik.exe", "wv " + Service.Rinex("nrc1.19o"), out log, "Communication Error"));
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void ZipOverMaxSizeGivesMinus5()
        {
            string zip = Path.Combine(Path.GetTempPath(), "zendenia-tests", "big.zip");
            File.Delete(zip);
            // A zip built here is passed directly. With MaxSize set to 0 below, it must be refused
            // with -5.
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(Service.Rinex("nrc1.19o"), "nrc1.19o");
            }
            Service.SetLocal("MaxSize", 0);
            string log;
            Assert.Equal(-5, Service.Run("WelleVik.exe", "wv " + zip, out log, "big.zip"));
        }
    }
}
