/*
 * Loads the dialog settings from the application's appSettings once, at construction, and derives
 * the dialog kind from them.
 */
using System;
using System.Configuration;

namespace UctoFoD
{
    /// <summary>
    /// FileOpenDialog is 0, the default value, so it applies unless a setting changes it.
    /// </summary>
    public enum DialogType
    {
        FileOpenDialog= 0,
        FolderDialog = 1,
        SaveFileDialog = 2
    }

    public class SetupConfiguration
    {
        public string OpenPath { get; set; }
        public string Mask { get; set; }
        public bool MultiSelect { get; set; }
        public string OutputFileName { get; set; }
        public bool ShortName { get; set; }
        public bool FolderOnly { get; set; }
        public string FolderDescription { get; set; }
        public bool CreateNewFile { get; set; }
        public DialogType DialogType { get; set; }
        public bool AlwaysOnTop { get; set; }

        public SetupConfiguration()
        {
            ReadConfig();
        }

        /// <summary>
        /// Čtení konfigurace z externího souboru.
        /// </summary>
        private void ReadConfig()
        {
            try
            {
                bool value = false;

                // String settings stay null when their key is absent.
                OpenPath = ConfigurationManager.AppSettings["absPath"];
                Mask = ConfigurationManager.AppSettings["mask"];
                FolderDescription = ConfigurationManager.AppSettings["folderDescription"];


                // A missing or unparsable value makes TryParse set value to false, so no flag
                // inherits the previous flag's result.
                bool.TryParse(ConfigurationManager.AppSettings["multiselect"], out value);
                MultiSelect = value;

                bool.TryParse(ConfigurationManager.AppSettings["shortName"], out value);
                ShortName = value;

                OutputFileName = ConfigurationManager.AppSettings["output"];

                bool.TryParse(ConfigurationManager.AppSettings["folderOnly"], out value);
                FolderOnly = value;

                // Only folderOnly picks the dialog; SaveFileDialog is never chosen here.
                if (FolderOnly)
                    DialogType = DialogType.FolderDialog;

                bool.TryParse(ConfigurationManager.AppSettings["alwaysOnTop"], out value);
                AlwaysOnTop = value;
            }
            catch (Exception ex)
            {
                // Rethrown carrying only the message, dropping the original type and stack trace.
                throw new Exception(ex.Message);
            }
        }
    }
}
