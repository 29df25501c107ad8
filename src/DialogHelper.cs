using System;
using System.Windows.Forms;

namespace UctoFoD
{
    public class DialogHelper
    {
        private SetupConfiguration setup;
        private OpenFileDialog ofd;
        private FolderBrowserDialog fbd;
        private SaveFileDialog sfd;
        //standardní maska pro dialog
        private string DEFAULT_MASK;

        /// <summary>
        /// Set after the dialog has run and its result, or the empty result on cancel, is written.
        /// </summary>
        public bool IsFolder;

        public string[] SelectedPath { get; set; }

        public SetupConfiguration Setup { get { return setup; } }

        public DialogHelper()
        {
            DEFAULT_MASK = "Všechny soubory (*.*)|*.*";
        }

        public DialogType SetDialogType()
        {
            /* Třída obstarávající typ dialogu z vlastní konfigurace */
            try
            {
                setup = new SetupConfiguration();
            }
            catch (Exception ex)
            {
                // Bez konfigurace se prázdný výsledek uloží do výchozího UctoFoD.TXT a program končí.
                SendErrorMessage(ex, new FileLogger());
                Environment.Exit(1);
            }
            //predpoklad: DialogType je base dialog (FileOpenDialog=0)
            return setup.DialogType;
        }

        /// <summary>
        /// Spouští dotázací dialog typu: FileOpenDiaglog, FolderDialog
        /// </summary>
        public void RunDialog()
        {
            // A SaveFileDialog value matches no case, so nothing is shown and no output is
            // written.
            switch (setup.DialogType)
            {
                case DialogType.FileOpenDialog:
                    {
                        FileDialog(setup.OpenPath, setup.Mask,setup.MultiSelect, setup.OutputFileName);
                        IsFolder = false;
                    }
                    break;

                case DialogType.FolderDialog:
                    {
                        FolderDialog(setup.OpenPath, setup.OutputFileName);
                        IsFolder = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Spouští dotázací dialog
        /// </summary>
        /// <param name="type">Typ dialogu : FileOpenDialog, FolderDialog</param>
        public void RunDialog(DialogType type)
        {
            switch (type)
            {
                case DialogType.FileOpenDialog:
                    {
                        FileDialog(setup.OpenPath, setup.Mask,setup.MultiSelect, setup.OutputFileName);
                        IsFolder = false;
                    }
                    break;

                case DialogType.FolderDialog:
                    {
                        FolderDialog(setup.OpenPath, setup.OutputFileName);
                        IsFolder = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Obsluha FolderDialogu
        /// </summary>
        /// <param name="startupFolder">Cesta k adresáři</param>
        /// <param name="output">Výstupní soubor</param>
        private void FolderDialog(string startupFolder, string output)
        {
            try
            {
                fbd = new FolderBrowserDialog();
                fbd.SelectedPath = startupFolder;
                fbd.Description = setup.FolderDescription;
                fbd.ShowNewFolderButton = true;
                
                DialogResult dialogResult; 
                if (!setup.AlwaysOnTop)
                {
                    dialogResult = fbd.ShowDialog();
                }
                else
                {   //inicializace vlastního okna formuláře
                    // Giving the dialog a TopMost owner form keeps it above other windows.
                    dialogResult = fbd.ShowDialog(new Form() { TopLevel = true, TopMost = true });
                }

                if (dialogResult == DialogResult.OK)
                {
                    var stringArray = new string[] { fbd.SelectedPath };

                    var saveInShortPathName = setup.ShortName;
                    // Folder mode writes a single path, resolved with GetDirectoryFromFilePath.
                    FileServices.SaveOutput(stringArray, output, false, saveInShortPathName,true);

                    SelectedPath = stringArray;
                }
                else
                {
                    // On cancel the output still gets the one-space result, so the reader always
                    // finds a fresh file.
                    SaveEmptyPath(output);
                    SelectedPath = null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Obsluha FileOpenDialogu
        /// </summary>
        /// <param name="startupFolder">Cesta k adresáři snaadného zobrazení dialogu</param>
        /// <param name="mask">Filter</param>
        /// <param name="multiselect">Příznak: true=lze označit více souborů</param>
        /// <param name="output">Výstupní soubor (název)</param>
        private void FileDialog(string startupFolder, string mask, bool multiselect, string output)
        {
            try
            {
                ofd = new OpenFileDialog();

                // IsSetFileMask assigns the mask to ofd itself; an ArgumentException from a
                // malformed filter sends it to DEFAULT_MASK.
                if (IsSetFileMask(mask))
                    ofd.Filter = mask;
                else
                    ofd.Filter = DEFAULT_MASK;

                ofd.FilterIndex = 1;
                ofd.Multiselect = multiselect;
                ofd.InitialDirectory =startupFolder;
                // Turned off so the user can type the name of a file that does not exist yet;
                // SaveOutput marks such a file as new.
                ofd.CheckFileExists = false;

                DialogResult dialogResult;
                if (!setup.AlwaysOnTop)
                {
                    dialogResult = ofd.ShowDialog();
                }
                else
                {   //inicializace vlastního okna formuláře
                    dialogResult = ofd.ShowDialog(new Form() { TopMost = true, TopLevel = true});
                }

                if (dialogResult == DialogResult.OK)
                {
                    var files = ofd.FileNames;

                    var saveInShortPathName = setup.ShortName;
                    FileServices.SaveOutput(files, output, false, saveInShortPathName,false);
                    
                    SelectedPath = files;
                }
                else
                {
                    SaveEmptyPath(output);
                    SelectedPath = null;
                }
             }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nastavuje filter pro dialog.
        /// </summary>
        /// <param name="mask">Filter jako string</param>
        /// <returns>True=podařilo se nastavit filter (filter v pořádku)</returns>
        private bool IsSetFileMask(string mask)
        {
            bool result = true;

            try
            {
                // sfd is never created, so the SaveFileDialog case would throw
                // NullReferenceException, which the ArgumentException handler does not catch.
                switch (setup.DialogType)
                {
                    case DialogType.FileOpenDialog:
                        ofd.Filter = mask;
                        break;

                    case DialogType.SaveFileDialog:
                        sfd.Filter = mask;
                        break;
                }
            }
            catch (ArgumentException)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Odesílá zprávu uživateli při chybě a zapisuje do logu.
        /// </summary>
        /// <param name="ex">Chyba</param>
        /// <param name="logger">Typ loggeru</param>
        private void SendErrorMessage(Exception ex, ILogger logger)
        {
            string text = string.Format("Chyba:\n{0}", ex.Message);

            MessageBox.Show(text, "Účto - výběr souboru", MessageBoxButtons.OK,
               MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1,
               MessageBoxOptions.DefaultDesktopOnly);

            logger.WriteLog(ex, null);

            //varianta u vyvolání chyby uložit prázdný název
            SaveEmptyPath(setup != null ? setup.OutputFileName : null);
        }

        /// <summary>
        /// Uložení prázdného výsledku = ' '
        /// </summary>
        private void SaveEmptyPath(String filename)
        {
            FileServices.SaveEmptyResult(filename);
        }
    }
}
