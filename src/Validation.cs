using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace UctoFoD
{
    public class Validation
    {
        /// <summary>
        /// Kontroluje na základě filtru, zda se jedná o povolenou příponu otevíraného vstupu.
        /// </summary>
        /// <param name="filename">Název souboru přídavného modulu</param>
        /// <param name="mask">Maska/filter dialogu</param>
        public bool ValidateInputFile(string filename, string mask)
        {
            List<string> exts = new List<string>();
            // Reads the filter as Name|Extension pairs; "Text (*.txt)|*.txt|All|*.*" gives "*.txt"
            // and "*.*".
            Regex regex = new Regex(@"(?<Name>[^|]*)\|(?<Extension>[^|]*)\|?");
            MatchCollection matches = regex.Matches(mask);

            foreach (Match match in matches)
            {
                // "*.p12;*.pfx" gives both patterns, lower-cased as the file's extension is.
                exts.AddRange(match.Groups["Extension"].Value.ToLower().Split(';'));

                // A pattern containing "*.*" accepts any file at once.
                if (match.Groups["Extension"].Value.Contains("*.*"))
                    return true;
            }

            FileInfo info = new FileInfo(filename);
            var starChar="*";

            string ext = exts.Find(f => f.Trim() == starChar + info.Extension.ToLower().Trim());
            return ext != null;
        }
    }
}
