/*
 * Stand-in for RDLCPrinter (class DSoft.RDLCPrinter), written from the program's callers in src/
 * (no published build or source used). Prints a LocalReport without a preview: PrintDoc is the
 * PrintDocument used (made from the report on first use, so callers can set its printer), Refresh
 * re-reads the report and Print sends it to the printer. What is printed is the Microsoft.Reporting
 * stand-in's plain text listing of the report.
 * No namespace RDLCPrinter is declared: a global namespace of that name would hide this class from
 * code that imports DSoft (name lookup finds the namespace first).
 */
using System.Drawing.Printing;
using Microsoft.Reporting.WinForms;

namespace DSoft
{
    public class RDLCPrinter
    {
        private readonly LocalReport report;
        private PrintDocument printDoc;

        public RDLCPrinter(LocalReport report)
        {
            this.report = report;
        }

        public PrintDocument PrintDoc
        {
            get { return printDoc ?? (printDoc = report.CreatePrintDocument()); }
            set { printDoc = value; }
        }

        public void Refresh()
        {
            report.Refresh();
        }

        public void Print()
        {
            PrintDoc.Print();
        }
    }
}
