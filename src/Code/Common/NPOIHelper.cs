/*
 * Moves data between Excel workbooks and in-memory tables using NPOI. Two ReadToDataTable
 * overloads, one picking the sheet by name and one by zero-based index, turn the first row into
 * column names and each later row into a DataRow. The writers pick HSSF for .xls or XSSF for .xlsx
 * from the path's extension, build sheets row by row, and write the workbook into a FileStream
 * opened with FileMode.Create. PageSaveToXls and ChartDataSaveToXls spread rows over several
 * sheets, DataSetToExcel makes a sheet per table, and DataTableToExcel can keep numeric and date
 * cell types. Every method catches its own exceptions, logs them through LogHelper, and reports
 * failure by returning null or false.
 */
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.Linq;

namespace WCClient.Code.Common
{
    public class NPOIHelper
    {
        /// <summary>
        /// Reads the named sheet into a DataTable. It returns null when the file does not exist,
        /// when the sheet has no first row, or when that row has no cells. Any exception raised
        /// while opening or reading, such as one from an unknown sheet name, is logged and null is
        /// returned.
        /// </summary>
        public static DataTable ReadToDataTable(string file, string sheetname)
        {
            DataTable dt = null;
            try
            {
                if (!File.Exists(file))
                {
                    return dt;
                }
                IWorkbook workbook = null;
                ISheet sheet = null;
                // The stream is only read from, and the using block closes it on every path,
                // including the early returns inside it.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    workbook = WorkbookFactory.Create(fs);//正确兼容.XLS和.XLSX
                    sheet = workbook.GetSheet(sheetname);
                    // Row 0 is always taken as the header row; data is read from row 1 onward.
                    IRow headerRow = sheet.GetRow(0);
                    if (headerRow == null)
                    {
                        return dt;
                    }
                    // Maps each distinct header text to the column index it was first seen in. For
                    // headers "Name", "Qty", "Name" in columns 0, 1 and 2 the map holds Name→0 and
                    // Qty→1, so column 2 is never read.
                    Dictionary<string, int> keys = new Dictionary<string, int>();
                    bool isNewName = false;
                    // Cells enumerates only the cells present in the row, so a gap in the header
                    // row creates no column.
                    foreach (ICell item in headerRow.Cells)
                    {
                        // Numeric headers become their number's text, so a header cell holding
                        // 2024 gives a column named "2024".
                        string name = item.CellType == CellType.Numeric ? item.NumericCellValue.ToString() : item.StringCellValue;
                        isNewName = !keys.ContainsKey(name);
                        if (isNewName)
                        {
                            keys.Add(name, item.ColumnIndex);
                        }
                    }
                    if (keys.Count == 0)
                    {
                        return dt;
                    }
                    // Columns.Add with only a name creates string-typed columns.
                    dt = new DataTable();
                    foreach (KeyValuePair<string, int> key in keys)
                    {
                        dt.Columns.Add(key.Key);
                    }
                    ICell cell = null;
                    object objValue = null;
                    // Both the DataTable columns and this list come from enumerating the same
                    // dictionary, so table column j always reads sheet column cols[j].
                    List<int> cols = keys.Values.ToList();

                    // LastRowNum is the zero-based index of the last row, so the loop is
                    // inclusive; a sheet with only a header gives LastRowNum 0 and an empty table.
                    for (int i = 1; i <= sheet.LastRowNum; i++)
                    {
                        // The header variable is reused to hold each data row in turn.
                        headerRow = sheet.GetRow(i);
                        // Rows that do not exist in the sheet are skipped rather than added as
                        // empty DataRows.
                        if (headerRow == null)
                            continue;
                        DataRow dtrow = dt.NewRow();
                        for (int j = 0; j < keys.Count; j++)
                        {
                            cell = headerRow.GetCell(cols[j]);
                            // A cell that is absent from the row is stored as DBNull, the same as
                            // a blank cell.
                            if (cell == null)
                                objValue = DBNull.Value;
                            else
                            {
                                switch (cell.CellType)
                                {
                                    case CellType.Blank:
                                        objValue = DBNull.Value;
                                        break;
                                    case CellType.Boolean:
                                        objValue = cell.BooleanCellValue;
                                        break;
                                    case CellType.String:
                                        objValue = cell.StringCellValue;
                                        break;
                                    case CellType.Numeric:
                                        // Numbers in a date format are read as DateTime; other
                                        // numbers as double.
                                        if (DateUtil.IsCellDateFormatted(cell))
                                        {
                                            objValue = cell.DateCellValue;
                                        }
                                        else
                                        {
                                            objValue = cell.NumericCellValue;
                                        }
                                        break;
                                    // Numeric formulas give their cached number. Other formula,
                                    // error and any other cell types are read through
                                    // StringCellValue.
                                    default:
                                        objValue = cell.CellType == CellType.Formula && cell.CachedFormulaResultType == CellType.Numeric ? (object)cell.NumericCellValue : cell.StringCellValue;
                                        break;
                                }
                            }
                            dtrow[j] = objValue;
                        }
                        dt.Rows.Add(dtrow);
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // The returned table can be non-null here if the failure happened part-way through
                // the data rows; it then holds the rows added so far.
                LogHelper.Log("NPOI-ReadToDataTable(FileName-SheetName):" + ex.ToString());
            }
            return dt;
        }

        /// <summary>
        /// Same as the name-based overload, but picks the sheet by zero-based position, so index 0
        /// is the first sheet. An index outside the workbook raises an exception, which is logged,
        /// and null is returned.
        /// </summary>
        public static DataTable ReadToDataTable(string file, int sheetindex)
        {
            DataTable dt = null;
            try
            {
                if (!File.Exists(file))
                {
                    return dt;
                }
                IWorkbook workbook = null;
                ISheet sheet = null;
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    workbook = WorkbookFactory.Create(fs);//正确兼容.XLS和.XLSX
                    sheet = workbook.GetSheetAt(sheetindex);
                    IRow headerRow = sheet.GetRow(0);
                    if (headerRow == null)
                    {
                        return dt;
                    }
                    Dictionary<string, int> keys = new Dictionary<string, int>();
                    bool isNewName = false;
                    // Duplicate header texts keep only their first column, as in the other
                    // overload.
                    foreach (ICell item in headerRow.Cells)
                    {
                        string name = item.CellType == CellType.Numeric ? item.NumericCellValue.ToString() : item.StringCellValue;
                        isNewName = !keys.ContainsKey(name);
                        if (isNewName)
                        {
                            keys.Add(name, item.ColumnIndex);
                        }
                    }
                    if (keys.Count == 0)
                    {
                        return dt;
                    }
                    dt = new DataTable();
                    foreach (KeyValuePair<string, int> key in keys)
                    {
                        dt.Columns.Add(key.Key);
                    }
                    ICell cell = null;
                    object objValue = null;
                    List<int> cols = keys.Values.ToList();
                    // Reads from row 1 up to and including LastRowNum, skipping rows that do not
                    // exist.
                    for (int i = 1; i <= sheet.LastRowNum; i++)
                    {
                        headerRow = sheet.GetRow(i);
                        if (headerRow == null)
                            continue;
                        DataRow dtrow = dt.NewRow();
                        for (int j = 0; j < keys.Count; j++)
                        {
                            cell = headerRow.GetCell(cols[j]);
                            if (cell == null)
                                objValue = DBNull.Value;
                            else
                            {
                                switch (cell.CellType)
                                {
                                    case CellType.Blank:
                                        objValue = DBNull.Value;
                                        break;
                                    case CellType.Boolean:
                                        objValue = cell.BooleanCellValue;
                                        break;
                                    case CellType.String:
                                        objValue = cell.StringCellValue;
                                        break;
                                    case CellType.Numeric:
                                        if (DateUtil.IsCellDateFormatted(cell))
                                        {
                                            objValue = cell.DateCellValue;
                                        }
                                        else
                                        {
                                            objValue = cell.NumericCellValue;
                                        }
                                        break;
                                    // Numeric formula results come back as their cached double;
                                    // every other remaining type is read as a string.
                                    default:
                                        objValue = cell.CellType == CellType.Formula && cell.CachedFormulaResultType == CellType.Numeric ? (object)cell.NumericCellValue : cell.StringCellValue;
                                        break;
                                }
                            }
                            dtrow[j] = objValue;
                        }
                        dt.Rows.Add(dtrow);
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // Logged with the same prefix as the name-based overload.
                LogHelper.Log("NPOI-ReadToDataTable(FileName-SheetName):" + ex.ToString());
            }
            return dt;
        }

        /// <summary>
        /// Writes the table's columns chosen by titlemaps to an .xls or .xlsx file. Each key of
        /// titlemaps is a DataTable column name and its value is the header text written for it. An
        /// empty or null table returns true without creating a file.
        /// </summary>
        public static bool PageSaveToXls(string path, DataTable dt, Dictionary<string, string> titlemaps)
        {
            try
            {
                if (dt == null || dt.Rows.Count == 0)
                    return true;
                IWorkbook workbook = null;
                ISheet sheet = null;
                // FileMode.Create makes or truncates the file before anything is written, so a
                // later failure can leave an empty file behind.
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    // Despite its name this holds the extension. Any extension other than .xls or
                    // .xlsx leaves workbook null, so the first CreateSheet throws and the method
                    // returns false.
                    string fileName = Path.GetExtension(path);
                    switch (fileName.ToLower())
                    {
                        case ".xls":
                            {
                                HSSFWorkbook hssfWorkbook = new HSSFWorkbook();
                                workbook = hssfWorkbook;
                                break;
                            }
                        case ".xlsx":
                            {
                                workbook = new XSSFWorkbook();
                                break;
                            }
                    }
                    // rowIndex counts data rows on the current sheet, sheetPageNo is the sheet row
                    // they go to, page numbers the sheets and index is the header cell position.
                    int rowIndex = 0, sheetPageNo = 0, page = 1, index = 0;
                    List<string> keys = null;
                    IRow headerRow = null;
                    foreach (DataRow row in dt.Rows)
                    {
                        // A new sheet named Table1, Table2 and so on starts with the first row and
                        // after each reset below, and gets its own header row.
                        if (rowIndex == 0)
                        {
                            sheet = workbook.CreateSheet("Table" + page.ToString());
                            index = 0;
                            headerRow = sheet.CreateRow(0);
                            // Header cells follow the dictionary's value order, and data cells
                            // below follow its key order, so header i labels data column i.
                            foreach (string value in titlemaps.Values.ToList())
                            {
                                ICell cell = headerRow.CreateCell(index, CellType.String);
                                cell.SetCellValue(value);
                                index++;
                            }
                        }
                        sheetPageNo++;
                        keys = titlemaps.Keys.ToList();
                        // Data rows start at sheet row 1 because row 0 holds the header.
                        headerRow = sheet.CreateRow(sheetPageNo);
                        for (int i = 0; i < keys.Count; i++)
                        {
                            ICell cell = headerRow.CreateCell(i, CellType.String);
                            // A key that is not a column of the table throws, making the method
                            // return false; DBNull values become empty strings through ToString.
                            cell.SetCellValue(row[keys[i]].ToString());
                        }
                        rowIndex++;
                        // The reset happens when rowIndex reaches 60001, so each sheet takes 60001
                        // data rows under its header: rows 0 to 60001. The 60002nd row goes to row
                        // 1 of Table2, keeping .xls sheets under their 65536-row limit.
                        if (rowIndex > 60000)
                        {
                            rowIndex = 0;
                            sheetPageNo = 0;
                            page++;
                        }
                    }
                    // Nothing reaches the file until the whole workbook has been built and is
                    // written here.
                    workbook.Write(fs);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("NPOI-PageSaveToXls:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes every table of the DataSet to its own sheet, with every value written as text. A
        /// null or table-less DataSet returns true without creating a file.
        /// </summary>
        public static bool DataSetToExcel(DataSet ds, string file)
        {
            try
            {
                if (ds == null || ds.Tables.Count == 0)
                    return true;
                IWorkbook workbook = null;
                ISheet sheet = null;
                int tablecount = 1;
                using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite))
                {
                    // Holds the extension; only .xls and .xlsx give a workbook, any other makes
                    // CreateSheet throw and the method return false.
                    string fileName = Path.GetExtension(file);
                    switch (fileName.ToLower())
                    {
                        case ".xls":
                            {
                                HSSFWorkbook hssfWorkbook = new HSSFWorkbook();
                                workbook = hssfWorkbook;
                                break;
                            }
                        case ".xlsx":
                            {
                                workbook = new XSSFWorkbook();
                                break;
                            }
                    }
                    foreach (System.Data.DataTable dt in ds.Tables)
                    {
                        // Tables without a name get Table1, Table2 and so on; the counter only
                        // advances for unnamed tables, so named ones do not use up numbers.
                        if (string.IsNullOrEmpty(dt.TableName))
                        {
                            sheet = workbook.CreateSheet("Table" + tablecount.ToString());
                            tablecount++;
                        }
                        else
                        {
                            // The table name is used as-is as the sheet name.
                            sheet = workbook.CreateSheet(dt.TableName);
                        }
                        int rowIndex = 0;
                        // A header row of column names is written only when the table has columns;
                        // rowIndex then starts data at row 1, otherwise at row 0.
                        if (dt.Columns.Count > 0)
                        {
                            int index = 0;
                            IRow headerRow = sheet.CreateRow(rowIndex);
                            foreach (DataColumn col in dt.Columns)
                            {
                                ICell cell = headerRow.CreateCell(index, CellType.String);
                                cell.SetCellValue(col.ColumnName);
                                index++;
                            }
                            rowIndex++;
                        }
                        // Tables with no rows still get a sheet, holding just the header.
                        foreach (DataRow row in dt.Rows)
                        {
                            IRow dataRow = sheet.CreateRow(rowIndex);
                            int index = 0;
                            foreach (DataColumn col in dt.Columns)
                            {
                                ICell cell = dataRow.CreateCell(index, CellType.String);
                                // Values are read by column position, matching the order in which
                                // header cells were written.
                                var columnValue = row[index];
                                // A null value gives an empty cell text; anything else is turned
                                // into text by CheckData.Check_String.
                                if (columnValue is null)
                                    cell.SetCellValue(string.Empty);
                                else
                                    cell.SetCellValue(CheckData.Check_String(columnValue));
                                index++;
                            }
                            rowIndex++;
                        }
                    }
                    workbook.Write(fs);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("NPOI-DataSetToExcel:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes one table to one sheet. With ignoreformat set, every value is written as text, as
        /// DataSetToExcel does; otherwise cell types and number formats follow each column's
        /// DataType. An empty or null table returns true without creating a file.
        /// </summary>
        public static bool DataTableToExcel(DataTable dt, string file, bool ignoreformat = false)
        {
            try
            {
                if (dt == null || dt.Rows.Count == 0)
                    return true;
                IWorkbook workbook = null;
                ISheet sheet = null;
                using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite))
                {
                    string fileName = Path.GetExtension(file);
                    switch (fileName.ToLower())
                    {
                        case ".xls":
                            {
                                HSSFWorkbook hssfWorkbook = new HSSFWorkbook();
                                workbook = hssfWorkbook;
                                break;
                            }
                        case ".xlsx":
                            {
                                workbook = new XSSFWorkbook();
                                break;
                            }
                    }
                    // The sheet takes the table's name, or Table1 when the table is unnamed.
                    sheet = workbook.CreateSheet(string.IsNullOrEmpty(dt.TableName) ? "Table1" : dt.TableName);
                    int rowIndex = 0;
                    // A header row of column names is written only when there are columns, and
                    // pushes data down to row 1.
                    if (dt.Columns.Count > 0)
                    {
                        int index = 0;
                        IRow headerRow = sheet.CreateRow(rowIndex);
                        foreach (DataColumn col in dt.Columns)
                        {
                            ICell cell = headerRow.CreateCell(index, CellType.String);
                            cell.SetCellValue(col.ColumnName);
                            index++;
                        }
                        rowIndex++;
                    }
                    ICellStyle formatnumberstyle = null;
                    ICellStyle formatintstyle = null;
                    ICellStyle formatdatestyle = null;
                    ICellStyle formatlongstyle = null;
                    ICellStyle formatdoublestyle = null;
                    // The styles are created once and shared by every cell that uses them, rather
                    // than made per cell.
                    if (!ignoreformat)
                    {
                        formatnumberstyle = workbook.CreateCellStyle();
                        // Six fixed decimals: 1.5 is shown as 1.500000.
                        formatnumberstyle.DataFormat = workbook.CreateDataFormat().GetFormat(@"0.000000");
                        formatintstyle = workbook.CreateCellStyle();
                        formatintstyle.DataFormat = workbook.CreateDataFormat().GetFormat(@"0");
                        formatdatestyle = workbook.CreateCellStyle();
                        // Dates are shown as year/month/day with no leading zeros, for example
                        // 2023/4/7.
                        formatdatestyle.DataFormat = workbook.CreateDataFormat().GetFormat(@"yyyy/m/d");
                        formatlongstyle = workbook.CreateCellStyle();
                        formatlongstyle.DataFormat = workbook.CreateDataFormat().GetFormat(@"0");
                        formatdoublestyle = workbook.CreateCellStyle();
                        formatdoublestyle.DataFormat = workbook.CreateDataFormat().GetFormat(@"0.000");
                    }
                    foreach (DataRow row in dt.Rows)
                    {
                        IRow dataRow = sheet.CreateRow(rowIndex);
                        int index = 0;
                        foreach (DataColumn col in dt.Columns)
                        {
                            ICell cell = null;
                            var columnValue = row[index];
                            if (columnValue is null)
                            {
                                cell = dataRow.CreateCell(index, CellType.String);
                                cell.SetCellValue(string.Empty);
                            }
                            else if (ignoreformat)
                            {
                                cell = dataRow.CreateCell(index, CellType.String);
                                cell.SetCellValue(CheckData.Check_String(columnValue));
                            }
                            else if (columnValue != DBNull.Value)
                            {
                                // The switch compares the full type name, so "System.Int32"
                                // matches but a nullable or other numeric type falls to the
                                // default case.
                                string proname = col.DataType.ToString();
                                switch (proname)
                                {
                                    case "System.Boolean":
                                        cell = dataRow.CreateCell(index, CellType.Boolean);
                                        // Booleans are stored as TRUE() or FALSE() formulas rather
                                        // than as plain values.
                                        if (Convert.ToBoolean(columnValue))
                                        {
                                            cell.SetCellFormula("TRUE()");
                                        }
                                        else
                                        {
                                            cell.SetCellFormula("FALSE()");
                                        }
                                        cell.CellStyle = formatdatestyle;
                                        break;
                                    case "System.Int32":
                                        cell = dataRow.CreateCell(index, CellType.Numeric);
                                        cell.SetCellValue(Convert.ToInt32(columnValue));
                                        cell.CellStyle = formatintstyle;
                                        break;
                                    case "System.Int64":
                                        cell = dataRow.CreateCell(index, CellType.Numeric);
                                        // Int64 values go in as doubles, so magnitudes above 2^53
                                        // lose their lowest digits.
                                        cell.SetCellValue(Convert.ToInt64(columnValue));
                                        cell.CellStyle = formatintstyle;
                                        break;
                                    case "System.Decimal":
                                    case "System.Double":
                                        cell = dataRow.CreateCell(index, CellType.Numeric);
                                        // Decimal values are converted to double, so digits beyond
                                        // double precision are rounded.
                                        cell.SetCellValue(Convert.ToDouble(columnValue));
                                        cell.CellStyle = formatnumberstyle;
                                        break;
                                    case "System.DateTime":
                                        cell = dataRow.CreateCell(index, CellType.Numeric);
                                        DateTime dtime = Convert.ToDateTime(columnValue);
                                        // The DateTime is stored as a numeric serial date; the
                                        // date style makes Excel show it as a date rather than a
                                        // number.
                                        cell.SetCellValue(dtime);
                                        cell.CellStyle = formatdatestyle;
                                        break;
                                    case "System.String":
                                        cell = dataRow.CreateCell(index, CellType.String);
                                        cell.SetCellValue(Convert.ToString(columnValue));
                                        break;
                                    // Column types not listed, such as Guid or byte arrays, get no
                                    // cell at all.
                                    default:
                                        break;
                                }
                            }
                            index++;
                        }
                        rowIndex++;
                    }
                    // The whole workbook is written to the stream only after all rows are built.
                    workbook.Write(fs);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("NPOI-DataTableToExcel:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes a list of objects using reflection, with the same sheet splitting as
        /// PageSaveToXls. Each key of dic is a property name read from every item and each value is
        /// the header text for it. A null or empty list returns true without creating a file.
        /// </summary>
        public static bool ChartDataSaveToXls<T>(string path, List<T> list, Dictionary<string, string> dic)
        {
            try
            {
                if (list == null || list.Count == 0)
                    return true;
                IWorkbook workbook = null;
                ISheet sheet = null;
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    // Holds the extension; only .xls and .xlsx create a workbook.
                    string fileName = Path.GetExtension(path);
                    switch (fileName.ToLower())
                    {
                        case ".xls":
                            {
                                HSSFWorkbook hssfWorkbook = new HSSFWorkbook();
                                workbook = hssfWorkbook;
                                break;
                            }
                        case ".xlsx":
                            {
                                workbook = new XSSFWorkbook();
                                break;
                            }
                    }
                    // rowIndex counts rows on the current sheet and sheetPageNo is the sheet row
                    // for the next item; page names the sheets Table1, Table2 and so on.
                    int rowIndex = 0, sheetPageNo = 0, page = 1, index = 0;
                    List<string> keys = null;
                    IRow headerRow = null;
                    foreach (T info in list)
                    {
                        // Properties are looked up on each item's runtime type, so items of a
                        // derived type can supply properties that T lacks; a null item throws here
                        // and the method returns false.
                        Type type = info.GetType();
                        if (rowIndex == 0)
                        {
                            sheet = workbook.CreateSheet("Table" + page.ToString());
                            index = 0;
                            headerRow = sheet.CreateRow(0);
                            // Header cells follow dic's value order and data cells its key order,
                            // so they line up.
                            foreach (string value in dic.Values.ToList())
                            {
                                ICell cell = headerRow.CreateCell(index, CellType.String);
                                cell.SetCellValue(value);
                                index++;
                            }
                        }
                        sheetPageNo++;
                        keys = dic.Keys.ToList();
                        headerRow = sheet.CreateRow(sheetPageNo);
                        for (int i = 0; i < keys.Count; i++)
                        {
                            ICell cell = headerRow.CreateCell(i, CellType.String);
                            // A key naming no public property makes GetProperty return null, so
                            // the call throws and the method returns false; values are turned into
                            // text by CheckData.Check_String.
                            cell.SetCellValue(CheckData.Check_String(type.GetProperty(keys[i]).GetValue(info, null)));
                        }
                        rowIndex++;
                        // As in PageSaveToXls, a new sheet starts after 60001 data rows, so item
                        // 60002 goes to row 1 of Table2.
                        if (rowIndex > 60000)
                        {
                            rowIndex = 0;
                            sheetPageNo = 0;
                            page++;
                        }
                    }
                    workbook.Write(fs);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure part-way through still leaves the file created by FileMode.Create,
                // with nothing written into it.
                LogHelper.Log("NPOI-ChartDataSaveToXls:" + ex.ToString());
                return false;
            }
        }
    }
}
