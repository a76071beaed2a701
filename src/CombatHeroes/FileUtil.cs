/*
 * Reads or writes a whole text file in one call, printing any exception to the console and
 * swallowing it.
 */
using System;
using System.IO;

namespace CombatHeroes
{
    public class FileUtil
    {
        public static string ReadTextFile(string pFilePath)
        {
            try
            {
                using (StreamReader sr = new StreamReader(pFilePath))
                {
                    string lTextContents = sr.ReadToEnd();
                    sr.Close();
                    return lTextContents;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
            }

            // Reached only after a failure, so a missing file and an empty file both yield an
            // empty string.
            return string.Empty;
        }

        public static void WriteTextFile(string pFilePath, string pTextContents)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(pFilePath))
                {
                    // StreamWriter with just a path replaces any existing file, and WriteLine adds
                    // a trailing newline to the contents.
                    sw.WriteLine(pTextContents);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The file could not be write:");
                Console.WriteLine(e.Message);
            }
        }
    }
}
