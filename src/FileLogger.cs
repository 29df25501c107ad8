/*
 * Appends one semicolon-separated line per exception to a log file, the UctoFoD.LOG beside the
 * executable unless LogFilename is set.
 */
using System;
using System.Windows.Forms;

namespace UctoFoD
{
    public class FileLogger
        :ILogger
    {
	    private System.IO.StreamWriter sw;
	    private SetupConfiguration setup;
        //výchozí log UctoFoD.LOG
        private string DEFAULT_LOG_FILE;
        
	    public string LogFilename { get; set; }

	    public FileLogger()
	    {
           DEFAULT_LOG_FILE = string.Format("{0}\\{1}", Application.StartupPath, "UctoFoD.LOG");
        }
  
	
	    public void WriteLog(Exception ex, string note)
	    {
		    // An empty or null name falls back to the default, and the fallback stays in
		    // LogFilename for later calls.
		    if (string.IsNullOrEmpty(LogFilename))
                LogFilename = DEFAULT_LOG_FILE;

		    try
		    {
			    // Opened in append mode, so each call adds a line after earlier entries; any
			    // failure here or while writing ends the process with exit code 1.
			    sw = new System.IO.StreamWriter(LogFilename,true);
			    String text=String.Empty;
			    // Both messages pass through RemoveDiacritics; the note is written as given.
			    if(ex.InnerException!=null)
                    text = string.Format("{0:dd.MM.yyyy - HH:mm};Chyba:{1};Podrobnosti:{2};Poznámka:{3};", DateTime.Now, FileServices.RemoveDiacritics(ex.Message), FileServices.RemoveDiacritics(ex.InnerException.Message), note);
			    else
                    text = string.Format("{0:dd.MM.yyyy - HH:mm};Chyba:{1};Poznámka:{2};", DateTime.Now, FileServices.RemoveDiacritics(ex.Message), note);

			    sw.WriteLine(text);
		    }
		    catch
		    {
			    Environment.Exit(1);
		   }
		    finally
		    {
			    sw.Close();
		    }
	    }
    }
}
