/*
 * Shows a small fixed-size window where the user either opens the configured dialog or drops files
 * and folders onto it, and closes once a choice has been recorded. The constructor gets the dialog
 * type from DialogHelper.SetDialogType once, and each Browse click reuses it. Cancel and drop read
 * the output settings from the same helper's Setup. SaveDroppedPaths is static and takes the
 * configuration as a parameter, so it can be called without creating the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UctoFoD
{
    /// <summary>
    /// Hlavní okno: spouští dialog podle konfigurace, přijímá přetažené soubory a adresáře.
    /// </summary>
    public class FormMain : Form
    {
        private DialogHelper dialogHelper;
        private DialogType dialogType;

        public FormMain()
        {
            dialogHelper = new DialogHelper();
            // Worked out once here; every Browse click reuses this value instead of asking again.
            dialogType = dialogHelper.SetDialogType();

            Text = "Účto - výběr souboru";
            ClientSize = new Size(340, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // Drops only arrive when AllowDrop is set and both DragEnter and DragDrop are handled.
            AllowDrop = true;
            DragEnter += FormMain_DragEnter;
            DragDrop += FormMain_DragDrop;

            Label label = new Label() { Text = "Vyberte cestu nebo ji přetáhněte do okna.", Location = new Point(12, 15), AutoSize = true };
            Button buttonBrowse = new Button() { Text = "Procházet...", Location = new Point(132, 50), Size = new Size(95, 26) };
            buttonBrowse.Click += ButtonBrowse_Click;
            Button buttonCancel = new Button() { Text = "Storno", Location = new Point(233, 50), Size = new Size(95, 26) };
            buttonCancel.Click += ButtonCancel_Click;
            Controls.AddRange(new Control[] { label, buttonBrowse, buttonCancel });
            // Enter runs Browse and Esc runs Cancel.
            AcceptButton = buttonBrowse;
            CancelButton = buttonCancel;
        }

        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            dialogHelper.RunDialog(dialogType);
            // When the dialog ends without a path, the window stays open, so the user can try
            // again or drop instead.
            if (dialogHelper.SelectedPath != null)
                Close();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Cancel still writes an empty result to the output file before closing.
            FileServices.SaveEmptyResult(dialogHelper.Setup.OutputFileName);
            Close();
        }

        private void FormMain_DragEnter(object sender, DragEventArgs e)
        {
            // Other kinds of data leave the effect unchanged, so the window refuses them.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        private void FormMain_DragDrop(object sender, DragEventArgs e)
        {
            string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
            // A refused drop keeps the window open and shows a warning.
            if (SaveDroppedPaths(paths, dialogHelper.Setup))
                Close();
            else
                MessageBox.Show("Přetažený soubor nemá povolenou příponu.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Uloží přetažené cesty jako výběr z dialogu.
        /// </summary>
        /// <param name="paths">Přetažené soubory a adresáře</param>
        /// <param name="setup">Konfigurace</param>
        /// <returns>False=maska některý soubor odmítla, nic se neuložilo</returns>
        public static bool SaveDroppedPaths(string[] paths, SetupConfiguration setup)
        {
            // The mask is not checked in folder mode or when it is empty. Every path is checked
            // before anything is written, so one rejected path means nothing is saved. For
            // example, with "Texty|*.txt", dropping a.TXT and b.xml together returns false and
            // creates no output file.
            if (!setup.FolderOnly && !string.IsNullOrEmpty(setup.Mask))
                foreach (string path in paths)
                    if (!new Validation().ValidateInputFile(path, setup.Mask))
                        return false;

            FileServices.SaveOutput(paths, setup.OutputFileName, false, setup.ShortName, setup.FolderOnly);
            return true;
        }
    }
}
