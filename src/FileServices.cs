using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace UctoFoD
{
    public class FileServices
    {
        /// <summary>
        /// Marks a chosen path that does not exist yet, so the reader of the output can tell it is
        /// new.
        /// </summary>
        private const string PREFIX_NEW_FILE = "#";
        private static System.IO.StreamWriter sw;
        /// <summary>
        /// A single space stands for "nothing chosen"; new-file marking and directory lookup both
        /// skip it.
        /// </summary>
        private static String EMPTY_RESULT=" ";
        
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
            string path,
            [MarshalAs(UnmanagedType.LPTStr)]
            StringBuilder shortPath,
            int shortPathLength);

        /// <summary>
        /// Vytvoří výstupní soubor pro Uctofree.
        /// </summary>
        /// <param name="content">Obsah výstupu.</param>
        /// <param name="outputPath">Název výstupního souboru.</param>
        /// <param name="multiselect">true = je označeno multiple výběr souborů, nebo přidání souborů, který předchozí otevření nevrátilo.</param>
        /// <param name="saveInShortPathName">true=zapíše se 8.3 název souboru</param>
        /// <param name="isFolderOnly">true=jedná se o adresář</param>
        public static void SaveOutput(string[] content, string outputPath, bool multiselect, bool saveInShortPathName, bool isFolderOnly)
        {
            // When the output directory is missing, the result is written to UctoFoD.TXT beside
            // the executable instead.
            try
            {
                if (IsDirectoryValid(outputPath))
                {
                   // The old output is deleted first, so an earlier result never survives a failed
                   // write.
                   DeleteFile(outputPath);
                   CreateOutputFile(outputPath, content, saveInShortPathName, isFolderOnly);
                }
                else
                {
                    //nezadaný název výstupního souboru => použití výchozího: UctoFoD.TXT
                    var fileName=string.Format("{0}\\{1}", Application.StartupPath, "UctoFoD.TXT");
                    CreateOutputFile(fileName, content, saveInShortPathName, isFolderOnly);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Cesta k adresáři, kam se bude soubor s výsledkem ukládat, musí existovat.
        /// </summary>
        /// <param name="path">Cesta k adresáři s výstupním souborem.</param>
        /// <returns>True=adresář existuje.</returns>
        public static bool IsDirectoryValid(string path)
        {
            // For a bare file name GetDirectoryName returns an empty string, Directory.Exists is
            // false, and the default file is used; an empty path (output unset) gives null, as null does.
            var directory = string.IsNullOrEmpty(path) ? null : Path.GetDirectoryName(path);
            return Directory.Exists(directory);
        }

        /// <summary>
        /// Vymaže soubor.
        /// </summary>
        /// <param name="filename">Název souboru k vymazání.</param>
        private static void DeleteFile(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (IOException)
                {
                    throw;
                }
                catch
                {
                    throw;
                }
            }
        }

        private static void CreateOutputFile(string fileName, string[] content, bool saveInShortPathName, bool isFolderOnly) 
        {
            try
            {
                // Written in code page 1250, with the file overwritten and one path per line.
                sw= new StreamWriter(fileName, false, Encoding.GetEncoding(1250));
                var text=String.Empty;
                foreach (string filePath in content)
                {
                    if (!isFolderOnly)
                    {
                        // In file mode, a path that does not exist is prefixed with the marker,
                        // for example C:\Data\new.txt becomes #C:\Data\new.txt.
                        if (!File.Exists(filePath) && filePath != EMPTY_RESULT)
                            text = string.Format("{0}{1}", PREFIX_NEW_FILE, filePath);
                        else
                            text = filePath;
                    }
                    else
                        text = GetDirectoryFromFilePath(filePath);
                    
                    // The short-name conversion runs on the text after marking, so ShortPathName
                    // must remove and restore the marker itself.
                    if (!saveInShortPathName)
                        sw.WriteLine(text);
                    else
                        sw.WriteLine(ShortPathName(text));
                }
                sw.Close();
            }
            catch (Exception)
            {
                if (sw != null)
                    sw.Close();

                throw;
            }
        }
        
        /// <summary>
        /// Převádí dlouhý název na 8.3
        /// </summary>
        /// <param name="input">Dlouhý název</param>
        /// <returns>8.3 název</returns>
        private static string ShortPathName(string input)
        {
            //kontrola zda se jedná o nový soubor
            bool IsTemp=false;
            // input[0] throws on an empty string; paths coming from the dialogs are never empty.
            if (input[0].ToString() == PREFIX_NEW_FILE)
            {
                // GetShortPathName only resolves existing files, so a file that does not exist yet
                // is created briefly, converted, then deleted again.
                input=input.Substring(1);
                IsTemp=true;
                
                CreateTempFile(input);
                //čas nutný, aby vřele stihl data zapsat
                System.Threading.Thread.Sleep(300);
            }
            
            // A short path longer than the buffer is asked for again in the size returned; when the
            // call fails (0), the path is written as it is.
            StringBuilder shortPath = new StringBuilder(255);

            int length = GetShortPathName(input, shortPath, shortPath.Capacity);
            if (length > shortPath.Capacity)
            {
                shortPath.Capacity = length;
                length = GetShortPathName(input, shortPath, shortPath.Capacity);
            }
            string result = (length == 0) ? input : shortPath.ToString();
            if (IsTemp)
            {   
                DeleteFile(input);
                //čas nutný, aby vřele stihl data vymazat
                System.Threading.Thread.Sleep(300);
                // The marker is put back so the output still flags the file as new.
                return string.Format("{0}{1}", PREFIX_NEW_FILE, result);
            }

            return result;
        }
        
        /// <summary>
        /// Odstraní diakritiku z textu
        /// </summary>
        /// <param name="input">Vstupní text</param>
        /// <returns>Výstupní text bez diakritiky</returns>
        public static string RemoveDiacritics(string input)
        {
            // FormD splits letters such as "č" into "c" plus a combining mark; dropping the
            // NonSpacingMark characters leaves "c".
            String normalized = input.Normalize(NormalizationForm.FormD);
            StringBuilder result = new StringBuilder();

            for (int i = 0; i < normalized.Length; i++)
            {
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(normalized[i]) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    result.Append(normalized[i]);
            }

            return result.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Vytváří dočasný soubor pro získání 8.3 názvu
        /// </summary>
        /// <param name="filename">Cesta ke vzniku souboru</param>
        private static void CreateTempFile(string filename)
        {
            System.IO.StreamWriter sw = null;
            try
            {
                sw = new System.IO.StreamWriter(filename, false);
                // Any content will do; the file only has to exist while its 8.3 name is looked up.
                sw.Write("temp");
                sw.Close();
            }
            catch (UnauthorizedAccessException)
            {
                if (sw != null) sw.Close();
                throw;
            }
            catch (IOException)
            {
                if (sw != null) sw.Close();
                throw;
            }
            catch
            {
                if (sw != null) sw.Close();
                throw;
            }
 
        }

        /// <summary>
        /// Vrací adresář ze zadané cesty k souboru. Pokud se jedná o adresář, pak tento adresář.
        /// </summary>
        /// <param name="filename">Vstupní cesta k souboru nebo adresáři.</param>
        public static string GetDirectoryFromFilePath(string filename)
        {
            string directory = String.Empty;
            try
            {
                // The empty-result placeholder is passed through unchanged, because GetAttributes
                // would fail on it.
                if (filename == EMPTY_RESULT)
                    return filename;

                // GetAttributes throws when the path does not exist, so in folder mode every entry
                // must already exist.
                FileAttributes fileAttributes = File.GetAttributes(filename);

                if ((fileAttributes & FileAttributes.Directory) == FileAttributes.Directory)
                    directory = filename;
                else
                    directory = Path.GetDirectoryName(filename);

                return directory;
            }
            catch (IOException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uložení prázdného výsledku = ' '
        /// </summary>
        public static void SaveEmptyResult(String filename)
        {
            // Written without short names or new-file marking, so the output holds exactly one
            // space.
            var emptyResult = new string[] { EMPTY_RESULT };
            SaveOutput(emptyResult, filename, false, false, false);
        }
    }
}
