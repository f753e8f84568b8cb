/*
 * Stand-in for Microsoft.Reporting.WinForms (ReportViewer), written from the program's callers in src/
 * (no published build or source used). It keeps what it is given - the report definition (path or
 * stream), sub-report definitions, parameters and data sources - and does not render RDLC: the
 * ReportViewer control shows, and its print dialog prints, a plain text listing of the report's
 * parameters and data rows (LocalReport.ToLines, printed by LocalReport.CreatePrintDocument).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; set; }
        public IList<string> Values { get; private set; }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource> { }

    public class SubreportProcessingEventArgs : EventArgs
    {
        public SubreportProcessingEventArgs(string reportPath, IList<ReportParameter> parameters)
        {
            ReportPath = reportPath;
            Parameters = parameters;
            DataSources = new ReportDataSourceCollection();
        }

        public string ReportPath { get; private set; }
        public IList<ReportParameter> Parameters { get; private set; }
        public ReportDataSourceCollection DataSources { get; private set; }
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    public class LocalReport
    {
        private readonly Dictionary<string, ReportParameter> parameters = new Dictionary<string, ReportParameter>();

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
            SubreportDefinitions = new Dictionary<string, string>();
        }

        public string ReportPath { get; set; }
        /// <summary>Text of the definition given by LoadReportDefinition (kept, not rendered).</summary>
        public string ReportDefinition { get; private set; }
        public Dictionary<string, string> SubreportDefinitions { get; private set; }
        public ReportDataSourceCollection DataSources { get; private set; }

        /// <summary>Never raised here: the stand-in renders no sub-reports. Kept so callers can attach.</summary>
#pragma warning disable 67
        public event SubreportProcessingEventHandler SubreportProcessing;
#pragma warning restore 67

        public void LoadReportDefinition(Stream report)
        {
            ReportDefinition = report == null ? null : new StreamReader(report).ReadToEnd();
        }

        public void LoadSubreportDefinition(string reportName, Stream report)
        {
            SubreportDefinitions[reportName] = report == null ? null : new StreamReader(report).ReadToEnd();
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var p in parameters)
                this.parameters[p.Name] = p;
        }

        public void Refresh() { }

        /// <summary>The plain text the viewer shows and prints: report name, parameters, each data source and its rows.</summary>
        public IList<string> ToLines()
        {
            var lines = new List<string> { ReportPath ?? (ReportDefinition != null ? "(report from stream)" : "(no report)") };
            lines.AddRange(parameters.Values.Select(p => p.Name + ": " + string.Join(", ", p.Values)));
            foreach (var ds in DataSources)
            {
                lines.Add("");
                lines.Add("[" + ds.Name + "]");
                foreach (var row in (ds.Value as IEnumerable ?? new[] { ds.Value }))
                    lines.Add(row == null ? "" : string.Join(" | ", row.GetType().GetProperties()
                        .Where(p => p.GetIndexParameters().Length == 0 && !(typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(string)))
                        .Select(p => Convert.ToString(p.GetValue(row, null)))));
            }
            return lines;
        }

        /// <summary>A print document that prints ToLines() as read when printing begins, page after page.</summary>
        public PrintDocument CreatePrintDocument()
        {
            var doc = new PrintDocument();
            var font = new Font(FontFamily.GenericMonospace, 9f);
            IList<string> lines = null;
            var next = 0;
            doc.BeginPrint += (s, e) => { lines = ToLines(); next = 0; };
            doc.PrintPage += (s, e) =>
            {
                var y = (float)e.MarginBounds.Top;
                for (; next < lines.Count && y < e.MarginBounds.Bottom; next++, y += font.GetHeight(e.Graphics))
                    e.Graphics.DrawString(lines[next], font, Brushes.Black, e.MarginBounds.Left, y);
                e.HasMorePages = next < lines.Count;
            };
            return doc;
        }
    }

    /// <summary>The viewer control: shows the report's text listing in a read-only text box.</summary>
    public class ReportViewer : UserControl
    {
        private readonly TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(text);
        }

        public LocalReport LocalReport { get; private set; }

        public void RefreshReport()
        {
            text.Lines = LocalReport.ToLines().ToArray();
        }

        /// <summary>Lets the user choose a printer, then prints the text listing.</summary>
        public DialogResult PrintDialog()
        {
            using (var doc = LocalReport.CreatePrintDocument())
            using (var dlg = new System.Windows.Forms.PrintDialog { Document = doc, UseEXDialog = true })
            {
                var result = dlg.ShowDialog(this);
                if (result == DialogResult.OK)
                    doc.Print();
                return result;
            }
        }
    }
}
