/*
 * Reads one sheet of an .xls or .xlsx workbook into rows keyed by an id column, and writes such
 * rows back. A Setting names the file, sheet, header row, id column and typed data columns.
 * SheetContext.New matches these to header cells by their text and, for writing, gives unmatched
 * columns new indexes. ReadFile fills m_rowItems with pooled RowItems, and callers change them
 * through AddItem, GetItem and RemoveItem. WriteFile stores them either into the existing workbook
 * (Edit) or into a new one (Override), and every pass goes through NewStream, which loads the
 * workbook into memory before any write stream is opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UnityEngine;
using Utility.DataStruct;
using Utility.PoolSystem;

namespace Utility.ExcelTools
{
    /// <summary>
    /// Excel对象：用于读取与写入Excel文件
    /// </summary>
    public class ExcelObject
    {
        /// <summary>
        /// 构建时需要的设置参数：标题行号、起始数据行号、Id列名、数据列列名与默认值等
        /// </summary>
        public class Setting
        {
            /// <summary>
            /// excel文件路径
            /// </summary>
            public string filePath;

            /// <summary>
            /// 需要操作的sheet名称，为空表示使用第一个sheet
            /// </summary>
            public string sheetName;

            /// <summary>
            /// 标题行号，如1为第2行
            /// </summary>
            public int headerRowNum;

            /// <summary>
            /// Id列设置
            /// </summary>
            public IdColumnSetting idColumnSetting;

            /// <summary>
            /// 数据起始行号，如1为第2行
            /// </summary>
            public int firstDataRowNum = 1;

            /// <summary>
            /// 列配置信息
            /// </summary>
            public readonly List<ColumnSetting> columnSettings = new List<ColumnSetting>();


            public Setting(string filePath, string sheetName = null)
            {
                this.filePath = filePath;
                this.sheetName = sheetName;
            }


            /// <summary>
            /// 设置Id对应的列名
            /// </summary>
            public IdColumnSetting SetIdColumn(string key)
            {
                // Replaces any id column set before; the returned object can be configured
                // further.
                var setting = new IdColumnSetting(key);
                idColumnSetting = setting;
                return setting;
            }


            /// <summary>
            /// 添加数据列配置，列对象将会以列名为标题读取数据，key不能重复
            /// </summary>
            public ColumnSetting AddColumn(string key, Data.Types dataType = Data.Types.String,
                Data? defaultData = null)
            {
                // Keys are not checked for repeats here; Validate rejects them when a SheetContext
                // is built. Without defaultData, the column gets Data.Default for its type.
                var columnSetting = new ColumnSetting();
                columnSetting.key = key;
                columnSetting.dataType = dataType;
                columnSetting.defaultData = defaultData == null ? Data.Default(dataType) : defaultData.Value;
                columnSettings.Add(columnSetting);
                return columnSetting;
            }


            /// <summary>
            /// 检查参数是否合理
            /// </summary>
            public void Validate()
            {
                // This runs inside SheetContext.New before any cell is read or written, so a bad
                // setting fails before the sheet is used.
                if (StringEX.IsNullOrWhiteSpace(filePath))
                    throw new Exception("file path is null");

                if (idColumnSetting == null)
                    throw new Exception("IdColumnSetting is null");

                // The using block disposes the pooled set even when a repeated key throws.
                using (var existKeys = Buffers.SpawnSet<string>())
                {
                    foreach (var columnSetting in columnSettings)
                    {
                        if (existKeys.Contains(columnSetting.key))
                            throw new Exception("column setting key repeated: " + columnSetting.key + '\n' + filePath);
                        else
                            existKeys.Add(columnSetting.key);
                    }
                }
            }
        }


        public enum OperationTypes
        {
            /// <summary>
            /// Read loads rows; Override writes into a freshly created workbook; Edit writes into
            /// the existing file, or into a new workbook if the file does not exist.
            /// </summary>
            Read, Override, Edit
        }


        public class IdColumnSetting
        {
            public string key;

            public IdColumnSetting(string key)
            {
                this.key = key;
            }
        }


        public class ColumnSetting
        {
            public string key;
            public Data.Types dataType = Data.Types.String;
            public Data defaultData = Data.Null;
        }


        public class IdColumnData
        {
            public IdColumnSetting idColumnSetting;
            public string Key => idColumnSetting?.key;

            public int index = -1;

            public IdColumnData(IdColumnSetting idColumnSetting)
            {
                this.idColumnSetting = idColumnSetting;
            }
        }


        public class ColumnData
        {
            public ColumnSetting columnSetting;
            public string Key => columnSetting?.key;

            /// <summary>
            /// index stays -1 when a Read finds no header for the column. exist is true only for
            /// columns found in the header, and WriteExcel writes header text just for the others.
            /// </summary>
            public int index = -1;
            public bool exist;

            public ColumnData(ColumnSetting columnSetting)
            {
                this.columnSetting = columnSetting;
            }
        }


        public class SheetContext
        {
            public static SheetContext New(ISheet sheet, Setting setting, OperationTypes opType)
            {
                if (sheet == null)
                    throw new ArgumentNullException(nameof(sheet));

                // Validation runs first, so the columns dictionary below never meets a repeated
                // key.
                setting.Validate();

                var context = new SheetContext();
                context.setting = setting;

                foreach (var columnSetting in setting.columnSettings)
                {
                    var column = new ColumnData(columnSetting);
                    context.columns.Add(columnSetting.key, column);
                }

                var headerRow = sheet?.GetRow(setting.headerRowNum);

                // Read and Edit scan the header row for matches; Override skips the scan because
                // its workbook is always new.
                if (opType == OperationTypes.Read || opType == OperationTypes.Edit)
                {
                    if (headerRow != null)
                    {
                        // Headers match on the exact ToString text, with no trimming or case
                        // folding. A repeated id header throws, while a repeated data header moves
                        // the column to the later cell, so the rightmost match wins.
                        for (int i = headerRow.FirstCellNum; i <= headerRow.LastCellNum; i++)
                        {
                            var cell = headerRow.GetCell(i);
                            if (cell != null)
                            {
                                var header = cell.ToString();
                                if (header == setting.idColumnSetting.key)
                                {
                                    if (context.idColumn != null)
                                        throw new Exception("id column repeated：" + header);
                                    var column = new IdColumnData(setting.idColumnSetting);
                                    column.index = i;
                                    context.idColumn = column;
                                }
                                else if (context.columns.TryGetValue(header, out var column))
                                {
                                    column.index = i;
                                    column.exist = true;
                                }
                            }
                        }
                    }
                }

                // Read needs the id column to key every row; Override and Edit instead place a new
                // id column after the last used cell of the header row, or at column 0 on an
                // empty sheet.
                if (context.idColumn == null)
                {
                    if (opType == OperationTypes.Read)
                    {
                        throw new Exception("Cannot find id column: " + setting.idColumnSetting.key);
                    }
                    else if (opType == OperationTypes.Override || opType == OperationTypes.Edit)
                    {
                        context.idColumn = new IdColumnData(setting.idColumnSetting)
                        {
                            index = headerRow?.LastCellNum ?? 0,
                        };
                    }
                }

                if (opType == OperationTypes.Read)
                {
                    // On Read, missing columns only cause a warning. They keep index -1, ReadRow
                    // skips them, and their keys are absent from every RowItem rather than set to
                    // the default.
                    foreach (var column in context.columns.Values)
                    {
                        if (column.index < 0)
                        {
                            Debug.LogWarning("cannot find column: " + column.Key);
                        }
                    }
                }
                else if (opType == OperationTypes.Override || opType == OperationTypes.Edit)
                {
                    // Missing data columns are appended to the right of both the id column and the
                    // existing cells. Example: id at 3 and LastCellNum 6 gives nextColumnIndex =
                    // max(4, 6) = 6, so new columns take 6, 7 and so on.
                    var nextColumnIndex = (context.idColumn?.index ?? 0) + 1;
                    // With no header row, the id column is placed at 0 and lastCell falls back to
                    // 1, so data columns start at column 1.
                    var lastCell = (headerRow?.LastCellNum ?? 1);
                    nextColumnIndex = Math.Max(nextColumnIndex, lastCell);

                    foreach (var column in context.columns.Values)
                    {
                        if (column.index < 0)
                        {
                            column.index = nextColumnIndex;
                            nextColumnIndex++;
                        }
                    }
                }

                return context;
            }

            public Setting setting;
            public IdColumnData idColumn;

            /// <summary>
            /// Keyed by column key; the id column is held separately in idColumn.
            /// </summary>
            public readonly Dictionary<string, ColumnData> columns = new Dictionary<string, ColumnData>();
        }


        public class RowItem : DisposablePoolItem
        {
            /// <summary>
            /// Rows come from the pool and only get their id here; their fields were emptied when
            /// the item was last despawned.
            /// </summary>
            public static RowItem Spawn(string id)
            {
                var item = SimplePools.Spawn<RowItem>();
                item.id = id;
                return item;
            }

            public string id;

            public Data this[string key]
            {
                get => fields.TryGetValue(key);
                // The setter adds the field or replaces it under that key.
                set => fields[key] = value;
            }

            public Dictionary<string, Data> fields = new Dictionary<string, Data>();


            /// <summary>
            /// The private constructor leaves Spawn as the public way to get a row.
            /// </summary>
            private RowItem()
            {
            }

            protected override void OnDespawn(PoolEventContext context)
            {
                base.OnDespawn(context);
                fields.Clear();
            }

            public override string ToString()
            {
                // Json.NET serializes the object, so the text includes the public id and fields
                // members.
                return JsonConvert.SerializeObject(this);
            }
        }


        private readonly Setting m_setting;


        public ExcelObject(Setting setting)
        {
            // The setting is kept by reference and is only validated when a file is read or
            // written.
            m_setting = setting;
        }

        public ExcelObject(string excelPath)
        {
            // Builds a setting from the file itself. On the first sheet, the first cell of row 0
            // names the id column, and every later non-blank header becomes a String column with
            // its type's default.
            var setting = new Setting(excelPath);
            IWorkbook workbook;
            // The stream is only used to load the workbook. It is closed before the header is
            // read, and the workbook is dropped once the setting is built.
            using (var fs = new FileStream(excelPath, FileMode.Open, FileAccess.Read))
            {
                var extension = Path.GetExtension(excelPath).ToLower();
                switch (extension)
                {
                    case ".xlsx":
                        workbook = new XSSFWorkbook(fs);
                        break;
                    case ".xls":
                        workbook = new HSSFWorkbook(fs);
                        break;
                    default:
                        throw new Exception("file extension invalid, must be .xlsx or .xls");
                }
            }

            var header = workbook.GetSheetAt(0).GetRow(0);
            setting.SetIdColumn(header.GetCell(header.FirstCellNum).StringCellValue);
            // The loop stops before LastCellNum, which is one past the last cell; a missing header
            // cell inside the range makes GetCell return null, which is skipped like a blank one.
            for (int i = header.FirstCellNum + 1; i < header.LastCellNum; i++)
            {
                if (!StringEX.IsNullOrWhiteSpace(header.GetCell(i)?.StringCellValue))
                    setting.AddColumn(header.GetCell(i).StringCellValue);
            }

            // The sheet name stays null, and the header and first data rows keep 0 and 1, so
            // ReadFile reads the same first sheet this header came from.
            m_setting = setting;
        }


        /// <summary>
        /// 读取文件
        /// </summary>
        public void ReadFile()
        {
            ReadExcel(m_setting.filePath, m_setting.sheetName);
        }

        /// <summary>
        /// 写出文件
        /// </summary>
        public void WriteFile(bool forceCreateNew = false)
        {
            WriteExcel(m_setting.filePath, m_setting.sheetName, forceCreateNew);
        }


        private IWorkbook OpenWorkBook(string filePath, bool createNew)
        {
            FileStream fs = null;
            try
            {
                // With createNew, no file is opened and an empty workbook of the type given by the
                // extension is returned. Otherwise the file is opened before the extension is
                // checked, so a missing file fails first.
                if (!createNew)
                    fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                var extension = Path.GetExtension(filePath).ToLower();
                switch (extension)
                {
                    case ".xlsx":
                        if (createNew)
                            return new XSSFWorkbook();
                        else
                            return new XSSFWorkbook(fs);
                    case ".xls":
                        if (createNew)
                            return new HSSFWorkbook();
                        else
                            return new HSSFWorkbook(fs);
                    default:
                        throw new Exception("file extension invalid, must be .xlsx or .xls");
                }
            }
            finally
            {
                // Closes the read stream once the workbook has been built from it, and also when
                // loading or the extension check throws.
                fs?.Close();
            }
        }


        private ISheet OpenSheet(IWorkbook workbook, string sheetName, OperationTypes opType)
        {
            switch (opType)
            {
                // Read never creates a sheet: a missing named sheet, or a workbook with no sheets,
                // gives null, which NewStream turns into an exception.
                case OperationTypes.Read:
                    if (StringEX.IsNullOrWhiteSpace(sheetName))
                    {
                        if (workbook.NumberOfSheets == 0)
                            return null;
                        else
                            return workbook.GetSheetAt(0);    
                    }
                    else
                        return workbook.GetSheet(sheetName);
                case OperationTypes.Override:
                case OperationTypes.Edit:
                    // Writes reuse the first sheet or the named one, and create it when it is
                    // absent.
                    if (StringEX.IsNullOrWhiteSpace(sheetName))
                    {
                        if (workbook.NumberOfSheets > 0)
                            return workbook.GetSheetAt(0);
                        else
                            return workbook.CreateSheet();
                    }
                    else
                    {
                        return workbook.GetSheet(sheetName) ?? workbook.CreateSheet(sheetName);
                    }
            }

            // Reached only for a value outside the three operation types.
            return null;
        }


        private FileStream NewStream(string filePath, string sheetName, OperationTypes opType, out ISheet sheet)
        {
            // For example, Edit on a path that does not exist yet builds a new workbook, just as
            // Override does.
            var createNew = false;

            switch (opType)
            {
                case OperationTypes.Override:
                    createNew = true;
                    break;
                case OperationTypes.Edit:
                    if (!File.Exists(filePath))
                        createNew = true;
                    break;
            }

            // The workbook is loaded and its read stream closed before the write stream below is
            // opened; the write stream truncates the file only when the workbook is written.
            var workbook = OpenWorkBook(filePath, createNew);
            sheet = OpenSheet(workbook, sheetName, opType);

            if (sheet == null)
            {
                if (StringEX.IsNullOrWhiteSpace(sheetName))
                    throw new Exception("Cannot find any sheet");
                else
                    throw new Exception("Cannot find sheet: " + sheetName);
            }

            FileStream fs = null;

            switch (opType)
            {
                case OperationTypes.Read:
                    fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    break;
                case OperationTypes.Override:
                    // Both write modes replace the file; Edit keeps old content only because the
                    // workbook was already loaded into memory above.
                    fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    break;
                case OperationTypes.Edit:
                    fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    break;
            }

            // The caller owns the returned stream and disposes it; the sheet handed out belongs to
            // the in-memory workbook.
            return fs;
        }

        /// <summary>
        /// 从excel中读取数据
        /// </summary>
        private void ReadExcel(string filePath, string sheetName)
        {
            var opType = OperationTypes.Read;

            using (var fs = NewStream(filePath, sheetName, opType, out var sheet))
            {
                var context = SheetContext.New(sheet, m_setting, opType);

                //读取行数据
                RowItem ReadRow(IRow row)
                {
                    // Missing rows, and rows whose id cell is blank, give null and are skipped.
                    // The id is the cell's ToString text, so a numeric id cell is keyed by the
                    // text NPOI produces for it.
                    if (row == null) return null;

                    var id = row.GetCell(context.idColumn.index)?.ToString();
                    if (StringEX.IsNullOrWhiteSpace(id)) return null;

                    var rowItem = RowItem.Spawn(id);

                    foreach (var column in context.columns.Values)
                    {
                        if (column.index < 0) continue;
                        var cell = row.GetCell(column.index);

                        // A bad cell logs its row and column, then the exception propagates and
                        // the whole read stops.
                        try
                        {
                            var data = ReadCellData(cell, column.columnSetting);
                            // Add runs once per column key, and the setting keeps those keys
                            // unique.
                            rowItem.fields.Add(column.columnSetting.key, data);
                        }
                        catch
                        {
                            Debug.LogError($"读取错误，行[{cell?.RowIndex}]列[{column.Key}]: {cell}");
                            throw;
                        }
                    }

                    return rowItem;
                }

                // Earlier entries are passed to SimplePools.ClearDictValues before this sheet's
                // rows are added.
                SimplePools.ClearDictValues(this.m_rowItems);

                // Rows from firstDataRowNum through LastRowNum inclusive are read, and rows
                // between the header and firstDataRowNum are ignored. For example, header 0 and
                // first data row 2 skips row 1.
                for (int i = m_setting.firstDataRowNum; i <= sheet.LastRowNum; i++)
                {
                    var rowData = ReadRow(sheet.GetRow(i));
                    if (rowData != null)
                    {
                        // Add throws on a repeated id; the spawned row goes back to the pool first.
                        try { this.m_rowItems.Add(rowData.id, rowData); }
                        catch { rowData.Dispose(); throw; }
                    }
                }
            }


            //读取列数据
            Data ReadCellData(ICell cell, ColumnSetting column)
            {
                // Blank or whitespace text gives the column's defaultData and the NullCellMark
                // text gives Data.Null, so an empty cell and a marked cell stay distinct. Any
                // other text is parsed by the column type, and a parse error reaches the catch in
                // ReadRow.
                var str = cell?.ToString();
                if (StringEX.IsNullOrWhiteSpace(str))
                    return column.defaultData;
                else if (str == ExcelUtility.NullCellMark)
                    return Data.Null;
                else
                    return Data.Parse(column.dataType, str);
            }
        }


        /// <summary>
        /// 将数据保存出至excel
        /// </summary>
        private void WriteExcel(string filePath, string sheetName, bool forceCreateNew)
        {
            // forceCreateNew picks Override, which starts from an empty workbook; otherwise Edit
            // keeps the loaded file's sheets and cells and writes over them.
            var opType = forceCreateNew ? OperationTypes.Override : OperationTypes.Edit;

            using (var fs = NewStream(filePath, sheetName, opType, out var sheet))
            {
                var context = SheetContext.New(sheet, m_setting, opType);

                var headerRow = GetOrCreateRow(sheet, context.setting.headerRowNum);
                foreach (var column in context.columns.Values)
                {
                    // Header text is written only for columns placed by SheetContext; headers
                    // already found in the sheet are left as they are.
                    if (!column.exist)
                    {
                        var cell = GetOrCreateCell(headerRow, column.index);
                        cell.SetCellValue(column.Key);
                    }
                }

                //id列
                var idColumn = context.idColumn;
                {
                    // The id header is always written, whether it was found or newly placed.
                    var cell = GetOrCreateCell(headerRow, idColumn.index);
                    cell.SetCellValue(idColumn.Key);
                }

                //数据
                // Ids that stay are written back into their own rows, rows of removed ids go, and
                // new ids follow the last row.
                var rows = new Dictionary<string, IRow>();
                // Walking upwards, a row whose id is still held is kept for reuse, and a row whose
                // id was removed is deleted; rows with a blank id are left alone. If an id appears
                // twice, the upper row wins the entry and the lower one is left unchanged.
                for (int i = sheet.LastRowNum; i >= context.setting.firstDataRowNum; i--)
                {
                    var row = sheet.GetRow(i);
                    var id = row?.GetCell(context.idColumn.index)?.ToString();
                    if (StringEX.IsNullOrWhiteSpace(id)) continue;
                    if (m_rowItems.ContainsKey(id)) rows[id] = row;
                    else sheet.RemoveRow(row);
                }
                // For example, a sheet holding only its header at row 0 has LastRowNum 0, so with
                // firstDataRowNum 1 new rows start at max(1, 1) = 1.
                var rowIndex = Math.Max(context.setting.firstDataRowNum, sheet.LastRowNum + 1);

                foreach (var rowItem in m_rowItems.Values)
                {
                    // Only ids without a kept row get a new row, appended in the order m_rowItems
                    // yields them.
                    if (!rows.TryGetValue(rowItem.id, out var row)) row = sheet.CreateRow(rowIndex++);
                    {
                        var cell = GetOrCreateCell(row, context.idColumn.index);
                        cell.SetCellValue(rowItem.id);
                    }

                    foreach (var column in context.columns.Values)
                    {
                        var cell = GetOrCreateCell(row, column.index);
                        // A column missing from the row's fields keeps the cell's old content.
                        // Null blanks the cell, Number writes a numeric double, and Bool, String
                        // and any other type are written as text.
                        if (rowItem.fields.TryGetValue(column.Key, out var dataValue))
                        {
                            switch (dataValue.DataType)
                            {
                                case Data.Types.Null:
                                    cell.SetCellType(CellType.Blank);
                                    break;
                                case Data.Types.Number:
                                    cell.SetCellType(CellType.Numeric);
                                    cell.SetCellValue(dataValue.AsDouble());
                                    break;
                                case Data.Types.Bool:
                                case Data.Types.String:
                                default:
                                    cell.SetCellType(CellType.String);
                                    cell.SetCellValue(dataValue.ToString());
                                    break;
                            }
                        }
                    }
                }

                // The file is truncated only now, so a failure above leaves it whole; writing the
                // whole workbook replaces the file in both modes.
                fs.SetLength(0);
                sheet.Workbook.Write(fs);
            }
        }


        private IRow GetOrCreateRow(ISheet sheet, int rowNum)
        {
            // Existing rows and cells are reused, so their other content and styling stay in the
            // file.
            return sheet.GetRow(rowNum) ?? sheet.CreateRow(rowNum);
        }


        /// <summary>
        /// The parameter is a cell column index.
        /// </summary>
        private ICell GetOrCreateCell(IRow row, int columnIndex)
        {
            return row.GetCell(columnIndex) ?? row.CreateCell(columnIndex);
        }


        #region ---------------- RowData相关 ----------------

        public int ItemCount => m_rowItems.Count;
        public IReadOnlyDictionary<string, RowItem> RowItems => m_rowItems;
        /// <summary>
        /// Keyed by id, so ids are unique; RowItems exposes this same dictionary read-only.
        /// </summary>
        private readonly Dictionary<string, RowItem> m_rowItems = new Dictionary<string, RowItem>();

        public RowItem AddItem(string id)
        {
            // On a repeated id Dictionary.Add throws, and the spawned row goes back to the pool
            // before the exception continues.
            var item = RowItem.Spawn(id);
            try
            {
                m_rowItems.Add(id, item);
                return item;
            }
            catch
            {
                item.Dispose();
                throw;
            }
        }

        public RowItem AddOrGetItem(string id)
        {
            // Returns the row already held for the id, and adds a new empty one only when none
            // exists.
            if (!m_rowItems.TryGetValue(id, out var item))
                item = AddItem(id);
            return item;
        }

        public RowItem GetItem(string id)
        {
            return m_rowItems.TryGetValue(id);
        }

        public bool RemoveItem(string id)
        {
            // An id removed here has its sheet row deleted by the next WriteFile in Edit mode.
            return m_rowItems.Remove(id);
        }

        #endregion
    }
}
