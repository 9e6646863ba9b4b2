/*
 * Appends one timestamped line per call to a text file in the application's base directory, with a
 * separate file for each calendar day. The whole body sits in a try block with an empty catch, so
 * a failure while writing the log never reaches the caller.
 */
using System;
using System.Web;
using System.IO;


namespace ZenviRo.functions
{
    public class Log
    {
        public void Llenalog(string texto)
        {
            try
            {
                string archivo;
                string contenido;
                string nombrearchivo;

                string path;

                path = AppDomain.CurrentDomain.BaseDirectory;
                // The timestamp uses the current culture's default date and time format.
                contenido = DateTime.Now.ToString() + " - " + texto;
                // Month and day are not zero-padded, so month 3 and day 5 add "35" after the
                // four-digit year.
                nombrearchivo = "log" + DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString() + ".txt";
                archivo = Path.Combine(path, nombrearchivo);

                // The first call of the day creates the file, and later calls append to it.
                if (!File.Exists(archivo))
                {

                    // Create a file to write to. 
                    using (StreamWriter sw = File.CreateText(archivo))
                    {
                        sw.WriteLine(contenido);
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(archivo))
                    {
                        sw.WriteLine(contenido);
                    }
                }
            }
            catch (Exception e) { }

        }
    }
}
