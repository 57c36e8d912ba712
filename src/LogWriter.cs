/*
 * Appends each message as one line to logfile.txt in a vetisApiLogs folder under the current
 * directory and echoes it to the console. The constructor creates the folder; each Write opens and
 * closes the file, so nothing stays open between calls.
 */
using System;
using System.IO;

namespace VetisApiGetter
{
    class LogWriter
    {
        public LogWriter()
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\vetisApiLogs\\");
        }

        public void Write(string message)
        {
            // FileMode.Append creates the file if it is missing and writes at its end.
            FileStream file = File.Open(Environment.CurrentDirectory + "\\vetisApiLogs\\logfile.txt", FileMode.Append, FileAccess.Write, FileShare.Write);
            StreamWriter streamWriter = new StreamWriter(file);

            try
            {
                streamWriter.WriteLine(message);
                Console.WriteLine(message);
            }
            catch (Exception e)
            {
                streamWriter.WriteLine(e.Message);
                Console.WriteLine(e.Message);
            }
            finally
            {
                streamWriter.Close();
                file.Close();
            }
        }
    }
}
