// Stand-in for Telerik Reporting's report processor, doing the renderer's and the printer's part
// plainly: the report's text is laid out line by line and appended to printer.txt in the
// working folder, where a printer would print it.
using System;
using System.Collections;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Telerik.Reporting.Processing
{
    public class ReportProcessor
    {
        public PrintController PrintController { get; set; }

        public void PrintReport(ReportSource reportSource, PrinterSettings printerSettings)
        {
            var source = (TypeReportSource)reportSource;
            var report = (Report)Activator.CreateInstance(Type.GetType(source.TypeName, true));
            foreach (Parameter parameter in source.Parameters)
                report.ReportParameters[parameter.Name].Value = parameter.Value;

            var text = new StringBuilder();
            foreach (ReportHeaderSection header in report.Items.OfType<ReportHeaderSection>())
                Lay(header, null, report, text);
            foreach (object row in Rows(report))
                foreach (DetailSection detail in report.Items.OfType<DetailSection>())
                    Lay(detail, row, report, text);

            File.AppendAllText("printer.txt", text.AppendLine().ToString());
        }

        /// <summary>Calls the data source's method with its bound values, converted to the
        /// method's parameter types.</summary>
        static IEnumerable Rows(Report report)
        {
            var source = report.DataSource as ObjectDataSource;
            if (source == null)
                return new object[0];

            var method = source.DataSource.GetMethod(source.DataMember);
            object[] values = method.GetParameters()
                .Select(p => Convert.ChangeType(Evaluate((string)source.Parameters.Single(b => b.Name == p.Name).Value, null, report), p.ParameterType, CultureInfo.InvariantCulture))
                .ToArray();
            return (IEnumerable)method.Invoke(method.IsStatic ? null : Activator.CreateInstance(source.DataSource), values);
        }

        /// <summary>One line for each height at which text boxes stand, left to right.</summary>
        static void Lay(ReportItemBase section, object row, Report report, StringBuilder text)
        {
            var lines = section.Items.OfType<TextBox>().GroupBy(box => box.Location.Y.Value).OrderBy(line => line.Key);
            foreach (var line in lines)
                text.AppendLine(string.Join(" ", line.OrderBy(box => box.Location.X.Value)
                    .Select(box => Convert.ToString(Evaluate(box.Value, row, report), CultureInfo.InvariantCulture))));
        }

        static object Evaluate(string value, object row, Report report)
        {
            if (value != null && value.StartsWith("=Fields."))
                return row.GetType().GetProperty(value.Substring("=Fields.".Length)).GetValue(row);
            if (value != null && value.StartsWith("=Parameters.") && value.EndsWith(".Value"))
                return report.ReportParameters[value.Substring("=Parameters.".Length, value.Length - "=Parameters.".Length - ".Value".Length)].Value;
            return value;
        }
    }
}
