/*
 * Keeps a process-wide, in-memory list of trace lines: write appends a line, getLog returns a
 * copied array and clear empties the list.
 */
using System.Collections.Generic;

namespace filemanager.clases
{
    public class Tracelog
    {

        private static List<string> log = new List<string>();
        
        public static void write(string _text)
        {
            log.Add(_text);
        }

        public static string[] getLog()
        {
            return log.ToArray();
        }

        public static void clear()
        {
            log.Clear();
        }


    }
}
