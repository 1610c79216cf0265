// Stands in for Infragistics' Excel exporter: writes a data presenter's visible fields (a header row of their labels)
// and its records into a workbook with ClosedXML. ClosedXML picks the file's format from the path's extension.
using System.Globalization;
using ClosedXML.Excel;
using Infragistics.Documents.Excel;

namespace Infragistics.Documents.Excel
{
    public enum WorkbookFormat
    {
        Excel2007MacroEnabled
    }
}

namespace Infragistics.Windows.DataPresenter.ExcelExporter
{
    public class ExportOptions
    {
    }

    public class DataPresenterExcelExporter
    {
        public void Export(DataPresenterBase dataPresenter, string fileName, WorkbookFormat workbookFormat, ExportOptions options)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Sheet1");
                var fields = dataPresenter.VisibleFields;
                for (var column = 0; column < fields.Count; column++)
                {
                    sheet.Cell(1, column + 1).Value = (fields[column].Label ?? fields[column].Name)?.ToString();
                }
                var row = 2;
                foreach (DataRecord record in dataPresenter.Records)
                {
                    for (var column = 0; column < fields.Count; column++)
                    {
                        var value = fields[column].GetValue(record.DataItem);
                        sheet.Cell(row, column + 1).Value = value == null ? Blank.Value : XLCellValue.FromObject(value, CultureInfo.CurrentCulture);
                    }
                    row++;
                }
                workbook.SaveAs(fileName);
            }
        }
    }
}
