/*
 * xUnit tests cover reading the configuration, writing output lines through FileServices,
 * accepting drops through FormMain.SaveDroppedPaths, matching masks and writing log lines. Each
 * test instance creates its own temporary folder in the constructor and deletes it, with all its
 * contents, in Dispose. Output files are read back as Windows-1250. One test writes to UctoFoD.TXT
 * next to the application and removes it again.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace UctoFoD.Tests
{
    public class UctoFoDTests : IDisposable
    {
        /// <summary>
        /// The Guid makes the folder name unique, so separate test instances never share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "UctoFoD-" + Guid.NewGuid().ToString("N"));
        private readonly string output;
        /// <summary>
        /// This is where the output is expected to go when no usable output file is configured.
        /// </summary>
        private readonly string defaultOutput = string.Format("{0}\\{1}", Application.StartupPath, "UctoFoD.TXT");

        public UctoFoDTests()
        {
            Directory.CreateDirectory(folder);
            output = Path.Combine(folder, "vystup.txt");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string MakeFile(string name)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "x");
            return path;
        }

        private static string[] Lines(string path)
        {
            // Reads with code page 1250 so that Czech letters written to the output compare equal
            // to the strings in the tests.
            return File.ReadAllLines(path, Encoding.GetEncoding(1250));
        }

        [Fact]
        public void Start_ReadsEverySettingOfTheConfigFile()
        {
            // Passes only when DialogHelper can find a configuration file that holds exactly these
            // values.
            var helper = new DialogHelper();

            Assert.Equal(DialogType.FolderDialog, helper.SetDialogType());
            var setup = helper.Setup;
            Assert.Equal("/tmp", setup.OpenPath);
            Assert.Equal("Certifikáty|*.p12;*.pfx", setup.Mask);
            Assert.Equal("/tmp/vystup.txt", setup.OutputFileName);
            Assert.Equal("Vyberte adresář", setup.FolderDescription);
            Assert.True(setup.MultiSelect && setup.ShortName && setup.FolderOnly && setup.AlwaysOnTop);
        }

        [Fact]
        public void PickFiles_WritesEachPathInCp1250_NewFileMarked()
        {
            // The diacritics in the name check the encoding. The typed file is never created, so
            // its line is expected with a leading "#". The earlier content "staré" must be
            // replaced.
            string existing = MakeFile("žluťoučký kůň.txt");
            string typed = Path.Combine(folder, "nový.txt");
            File.WriteAllText(output, "staré");

            FileServices.SaveOutput(new[] { existing, typed }, output, true, false, false);

            Assert.Equal(new[] { existing, "#" + typed }, Lines(output));
        }

        [Fact]
        public void PickFolder_WritesTheFolder_AFileGivesItsFolder()
        {
            string file = MakeFile("a.txt");

            // In folder mode a folder is written unchanged and a file is written as its containing
            // folder.
            FileServices.SaveOutput(new[] { folder, file }, output, false, false, true);

            Assert.Equal(new[] { folder, folder }, Lines(output));
        }

        [Fact]
        public void Cancel_WritesASingleSpace()
        {
            File.WriteAllText(output, "staré");

            FileServices.SaveEmptyResult(output);

            // A cancel leaves exactly one line holding a single space, and the earlier content is
            // gone.
            Assert.Equal(new[] { " " }, Lines(output));
        }

        [Fact]
        public void DefaultOutput_UnsetOrMissingFolder_GoesToUctoFoDTxt()
        {
            try
            {
                // A null name, an empty name and a name inside a folder that does not exist must
                // all fall back to the default file. It is deleted before each case so that the
                // check only sees that case's write.
                foreach (string unset in new[] { null, "", Path.Combine(folder, "chybí", "vystup.txt") })
                {
                    File.Delete(defaultOutput);
                    FileServices.SaveOutput(new[] { folder }, unset, false, false, true);
                    Assert.Equal(new[] { folder }, Lines(defaultOutput));
                }
            }
            finally
            {
                // Removes the default file even when an assertion fails.
                File.Delete(defaultOutput);
            }
        }

        [Fact]
        public void ShortNames_Written83_NewFileKeepsMarkAndLeavesNoFile()
        {
            // This file is created first so that it takes the ~1 short name, which leaves
            // DLOUHN~2.TEX for the file under test.
            MakeFile("dlouhý název jiný.text");
            string existing = MakeFile("dlouhý název souboru.text");
            string typed = Path.Combine(folder, "nový soubor.pdf");

            FileServices.SaveOutput(new[] { existing, typed }, output, false, true, false);

            string[] lines = Lines(output);
            Assert.Equal(new[] { "DLOUHN~2.TEX", "NOVSOU~1.PDF" }, lines.Select(Path.GetFileName));
            // The temporary folder part of the line is also expected in its short form.
            Assert.StartsWith(Path.GetTempPath().TrimEnd('/') + "/UCTOFO~", lines[0]);
            Assert.StartsWith("#/", lines[1]);
            // Getting the short name of a typed file must not leave that file on disk.
            Assert.False(File.Exists(typed));
        }

        [Fact]
        public void Drop_RefusedFileWritesNothing_AcceptedWrittenAsAPick()
        {
            string txt = MakeFile("a.TXT");
            string xml = MakeFile("b.xml");
            var setup = new SetupConfiguration() { Mask = "Texty|*.txt", OutputFileName = output, ShortName = false, FolderOnly = false };

            // a.TXT matches *.txt without regard to case, but b.xml is rejected, so the whole drop
            // fails and no output file appears.
            Assert.False(FormMain.SaveDroppedPaths(new[] { txt, xml }, setup));
            Assert.False(File.Exists(output));

            Assert.True(FormMain.SaveDroppedPaths(new[] { txt }, setup));
            Assert.Equal(new[] { txt }, Lines(output));

            // With a null mask every file is accepted.
            setup.Mask = null;
            Assert.True(FormMain.SaveDroppedPaths(new[] { xml }, setup));
            Assert.Equal(new[] { xml }, Lines(output));

            setup.Mask = "Texty|*.txt";
            // Folder mode skips the mask, so b.xml is accepted and its folder is written.
            setup.FolderOnly = true;
            Assert.True(FormMain.SaveDroppedPaths(new[] { xml }, setup));
            Assert.Equal(new[] { folder }, Lines(output));
        }

        [Fact]
        public void ValidateInputFile_MatchesThePatternsOfTheMask()
        {
            var validation = new Validation();

            // A mask alternates description and pattern parts, and a file passes if it matches any
            // of the patterns. Patterns split on ";" and may have a space after it, and case is
            // ignored. "*.p12" does not match a.p12x.
            Assert.True(validation.ValidateInputFile("a.bin", "Texty|*.txt|Vše|*.*"));
            Assert.True(validation.ValidateInputFile("a.xml", "Soubory *.XML|*.XML"));
            Assert.True(validation.ValidateInputFile("A.XML", "Soubory|*.xml"));
            Assert.True(validation.ValidateInputFile("a.p12", "Certifikáty|*.p12;*.pfx"));
            Assert.True(validation.ValidateInputFile("a.pfx", "Texty|*.txt|Certifikáty|*.p12; *.pfx"));
            Assert.False(validation.ValidateInputFile("a.p12x", "Certifikáty|*.p12;*.pfx"));
        }

        [Fact]
        public void Errors_LogLineHasDateMessageWithoutDiacriticsNoteAndInnerMessage()
        {
            var logger = new FileLogger() { LogFilename = Path.Combine(folder, "UctoFoD.LOG") };

            logger.WriteLog(new Exception("Chybný soubor"), "poznámka");
            logger.WriteLog(new Exception("Chyba čtení", new Exception("Vnitřní")), null);

            string[] lines = File.ReadAllLines(logger.LogFilename);
            // The line starts with the date in "dd.MM.yyyy - HH:mm" form. Diacritics are removed
            // from the error message ("Chybný" becomes "Chybny"), while the note is kept exactly
            // as given.
            Assert.Matches(@"^\d\d\.\d\d\.\d{4} - \d\d:\d\d;Chyba:Chybny soubor;Poznámka:poznámka;$", lines[0]);
            // The inner exception's message is written as Podrobnosti, and a null note leaves
            // Poznámka empty.
            Assert.EndsWith(";Chyba:Chyba cteni;Podrobnosti:Vnitrni;Poznámka:;", lines[1]);
        }
    }
}
