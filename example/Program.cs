/*
 * Prints the current UI culture, looks up three literal keys, one message key and a key that is
 * not in the workbook, then prints every message string from a filled dictionary. The lookups go
 * through the static Localize.LiteralLocalize and Localize.MessageLocalize members with no setup
 * call first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CuttingLinkLocalizer.Example
{
    /// <summary>
    /// Prints strings of ..\Localize\Localize.xlsx for the current UI language; run it from example/.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // UTF-8 without a byte order mark, so non-Latin strings print as written and no marker
            // bytes lead the output.
            Console.OutputEncoding = new UTF8Encoding(false);

            Console.WriteLine("UI culture: " + System.Globalization.CultureInfo.CurrentUICulture.Name);
            foreach (string key in new[] { "Save", "Cancel", "Open" })
            {
                Console.WriteLine("Literal " + key + ": " + Localize.LiteralLocalize.getString(key));
            }
            Console.WriteLine("Message FileNotFound: " + Localize.MessageLocalize.getString("FileNotFound"));
            // The tests expect "[Undefined character]" for a key like this.
            Console.WriteLine("Literal NoSuchKey: " + Localize.LiteralLocalize.getString("NoSuchKey"));

            Dictionary<string, string> messages = new Dictionary<string, string>();
            // getAllString fills the dictionary it is given rather than returning one.
            Localize.MessageLocalize.getAllString(messages);
            foreach (KeyValuePair<string, string> pair in messages)
            {
                Console.WriteLine("All messages: " + pair.Key + " = " + pair.Value);
            }
        }
    }
}
