// Stand-in for iTextSharp 5's HTMLWorker (not served by any registry): reads the rows of the HTML
// tables it is given and lays their cells' text out on the document's pages.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace iTextSharp.text.html.simpleparser
{
    public class HTMLWorker
    {
        readonly Document document;
        public HTMLWorker(Document document) { this.document = document; }

        public void Parse(TextReader reader)
        {
            string html = reader.ReadToEnd();
            List<string[]> rows = new List<string[]>();
            foreach (Match row in Regex.Matches(html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                rows.Add(Regex.Matches(row.Groups[1].Value, "<t[hd][^>]*>(.*?)</t[hd]>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                    .Cast<Match>()
                    .Select(cell => HttpUtility.HtmlDecode(Regex.Replace(cell.Groups[1].Value, "<[^>]+>", "")).Trim())
                    .ToArray());
            document.AddRows(rows);
        }
    }
}
