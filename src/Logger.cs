using System;
using System.IO;

namespace Castlevania_OoS
{

    /// <summary>
    /// This class contains only the methods to log to a file.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Custom constructor.
        /// </summary>
        public Logger() { }

        // used to write to the log file in this class
        private FileStream aFile;
        private StreamWriter sw;

        /// <summary>
        /// Method to append a line of text to the log file.
        /// </summary>
        /// <param name="str">Text to be written in the log file</param>
        public void WriteToFile(string str)
        {
            // Wrap in try/finally
            try
            {
                // Append creates the file when missing and writes at its end. Only IOException is
                // caught; other failures such as UnauthorizedAccessException reach the caller.
                aFile = new FileStream(GraphicsEngine.LOGFILE_PATH, FileMode.Append);
                sw = new StreamWriter(aFile);
                sw.WriteLine(str);
                sw.Flush();
                sw.Close();
            }
            catch (IOException e) { }
            finally
            {
                // Closing an already closed writer or stream does nothing, so this second close is
                // harmless.
                if (sw != null) sw.Close();
                if (aFile != null) aFile.Close();
            }
        }

        /// <summary>
        /// Method to append a number as a line of text to the log file.
        /// </summary>
        /// <param name="val">Value to be written in the log file</param>
        public void WriteToFile(int val)
        {
            // Wrap in try/finally
            try
            {
                aFile = new FileStream(GraphicsEngine.LOGFILE_PATH, FileMode.Append);
                sw = new StreamWriter(aFile);
                sw.WriteLine(val.ToString());
                sw.Flush();
                sw.Close();
            }
            catch (IOException e) { }
            finally
            {
                if (sw != null) sw.Close();
                if (aFile != null) aFile.Close();
            }
        }

        /// <summary>
        /// Static, so text buffered by one Logger is shared by every instance.
        /// </summary>
        private static String strText = "";

        /// <summary>
        /// this function appends a message to a file set by the
        /// function caller.
        /// </summary>
        public void WriteToFile(string str, string FileName)
        {
            // guarantee this
            str += "\n";
            // WriteLine also appends Environment.NewLine, so "abc" is written as "abc\n" followed
            // by a newline.
            strText += str;

            // write the buffered text
            if (strText.Length > 0)
            {
                // Opening happens outside try, so a failure to open reaches the caller and the
                // text stays buffered for the next call.
                FileStream aFile = new FileStream(FileName, FileMode.Append);
                StreamWriter sw = new StreamWriter(aFile);
                // Wrap in try/finally
                try
                {
                    sw.WriteLine(strText);
                    strText = "";
                    sw.Flush();
                    sw.Close();
                }
                catch (IOException e) { }
                finally
                {
                    sw.Close(); aFile.Close();
                    sw = null; aFile = null;
                }
            }
        }
    }
}
