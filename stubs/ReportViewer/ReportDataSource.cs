// Stand-in for the report renderer's data source (Microsoft.Reporting.WinForms): a named table handed to LocalReport.
namespace Microsoft.Reporting.WinForms
{
    using System.Collections.ObjectModel;
    using System.Data;

    public class ReportDataSource
    {
        /// <summary>
        /// Takes only a DataTable; the real class also accepts other source types.
        /// </summary>
        public ReportDataSource(string name, DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class Warning
    {
        public Warning(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
