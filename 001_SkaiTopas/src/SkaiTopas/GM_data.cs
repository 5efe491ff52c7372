/*
 * Holds a code, a table name and a string-to-string data map; both constructors start the table
 * name empty and allocate the map, so callers can add entries straight away.
 */
using System.Collections.Generic;

namespace SkaiTopas
{
    public class GM_data
    {
        public GM_data()
        {
            Gkodas = "";
            ODtableName = "";
            Data = new Dictionary<string, string>();
        }
        public GM_data(string gkodas)
        {
            Gkodas = gkodas;
            ODtableName = "";
            Data = new Dictionary<string, string>();
        }
        public string Gkodas { get; set; }
        public string ODtableName { get; set; }
        public Dictionary<string, string> Data { get; set; }
    }
}
