// Stand-in for Telerik Reporting, which no registry serves here: only the members that PrintApp
// and its reports use, under their Telerik names. A report is a tree of sections holding text
// boxes; Telerik.Reporting.Processing.ReportProcessor prints it (see Processing.cs).
using System.Collections.Generic;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public class ReportItemBase
    {
        public List<ReportItemBase> Items { get; } = new List<ReportItemBase>();
    }

    /// <summary>Printed once, before the rows.</summary>
    public class ReportHeaderSection : ReportItemBase
    {
    }

    /// <summary>Printed once for each row of the report's data.</summary>
    public class DetailSection : ReportItemBase
    {
    }

    /// <summary>Its Value is "=Fields.X" (the row's X), "=Parameters.X.Value" (the report
    /// parameter X) or text printed as written.</summary>
    public class TextBox : ReportItemBase
    {
        public PointU Location { get; set; }

        public string Value { get; set; }
    }

    public class Report : ReportItemBase
    {
        public object DataSource { get; set; }

        public ReportParameterCollection ReportParameters { get; } = new ReportParameterCollection();
    }

    public class ReportParameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameterCollection : List<ReportParameter>
    {
        public ReportParameter this[string name]
        {
            get { return Find(parameter => parameter.Name == name); }
        }
    }

    /// <summary>Rows from a method of DataSource, a type; each parameter of the method takes the
    /// value of the Parameter of its name, an expression such as "=Parameters.X.Value".</summary>
    public class ObjectDataSource
    {
        public System.Type DataSource { get; set; }

        public string DataMember { get; set; }

        public List<Parameter> Parameters { get; } = new List<Parameter>();
    }

    public class ReportSource
    {
        public List<Parameter> Parameters { get; } = new List<Parameter>();
    }

    public class TypeReportSource : ReportSource
    {
        public string TypeName { get; set; }
    }

    public class Parameter
    {
        public Parameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}

namespace Telerik.Reporting.Drawing
{
    public struct Unit
    {
        public double Value { get; private set; }

        public static Unit Cm(double value)
        {
            return new Unit { Value = value };
        }
    }

    public struct PointU
    {
        public PointU(Unit x, Unit y)
        {
            X = x;
            Y = y;
        }

        public Unit X { get; }

        public Unit Y { get; }
    }
}

namespace Telerik.ReportViewer.WinForms
{
    /// <summary>The viewer only holds the report source it is given.</summary>
    public class ReportViewer
    {
        public Telerik.Reporting.ReportSource ReportSource { get; set; }
    }
}
