/*
 * Prepares a report definition for the current culture: each $(Key) in the definition becomes the
 * label of that key in LabelResources.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace InventoryPlus
{
    public static class RdlcReportHelper
    {
        public static Stream TranslateReport(Stream rdlc)
        {
            string definition;
            using (StreamReader reader = new StreamReader(rdlc))
                definition = reader.ReadToEnd();
            definition = Regex.Replace(definition, @"\$\((\w+)\)", m => LocalResources.LabelResources.ResourceManager.GetString(m.Groups[1].Value, LocalResources.LabelResources.Culture) ?? m.Groups[1].Value);
            return new MemoryStream(Encoding.UTF8.GetBytes(definition));
        }
    }
}
