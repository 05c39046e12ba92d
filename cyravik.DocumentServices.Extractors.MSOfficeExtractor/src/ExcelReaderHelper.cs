using System.IO;
using System.Text;
using ExcelDataReader;

namespace cyravik.DocumentServices.Extractors
{
    /// <summary>
    /// Reads the cell values of a workbook (.xls or .xlsx) with ExcelDataReader.
    /// </summary>
    public static class ExcelReaderHelper
    {
        /// <summary>
        /// Every sheet in order, one line per row, the non-empty cells separated by tabs.
        /// </summary>
        public static string ReadFromExcelFile(string fileName)
        {
            StringBuilder sb = new StringBuilder();
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    while (reader.Read())
                    {
                        StringBuilder line = new StringBuilder();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object value = reader.GetValue(i);
                            if (value == null)
                                continue;
                            if (line.Length > 0)
                                line.Append('\t');
                            line.Append(value);
                        }
                        if (line.Length > 0)
                            sb.AppendLine(line.ToString());
                    }
                } while (reader.NextResult());
            }
            return sb.ToString();
        }
    }
}
