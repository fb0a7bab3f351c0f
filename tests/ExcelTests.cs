/*
 * Round-trips ExcelObject through temporary .xlsx and .xls files. A writer built from a Setting
 * fills rows keyed by an id column and writes the file; a reader with its own Setting reads rows
 * back by id, filling defaults for empty cells and Null for columns the file lacks. Further facts
 * cover edit mode, which rewrites an existing sheet, a header row placed below a title, rejected
 * paths and settings, and a workbook built directly with NPOI whose header has a gap.
 */
using NPOI.XSSF.UserModel;
using Utility.DataStruct;
using Utility.ExcelTools;
using Xunit;
using Types = Utility.DataStruct.Data.Types;

[Collection("Serial")]
public class ExcelTests
{
    /// <summary>
    /// Each call makes a new temporary directory, so files never collide between facts or runs.
    /// </summary>
    static string TempFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

    /// <summary>
    /// Builds a sheet with an Id column, Name, and optionally Hp, whose empty cells read as 50.
    /// </summary>
    static ExcelObject Monsters(string path, int firstDataRowNum = 1, bool hp = true)
    {
        var setting = new ExcelObject.Setting(path) { firstDataRowNum = firstDataRowNum };
        setting.SetIdColumn("Id");
        setting.AddColumn("Name");
        if (hp) setting.AddColumn("Hp", Types.Number, 50);
        return new ExcelObject(setting);
    }

    // Job 40: write a sheet through the library, read it back into rows by id.
    [Theory]
    [InlineData("monsters.xlsx")]
    [InlineData("monsters.xls")]
    public void Excel_WritesAndReadsRowsById(string name)
    {
        var path = TempFile(name);
        var writer = Monsters(path);
        var slime = writer.AddItem("1001");
        slime["Name"] = "Slime";
        slime["Hp"] = 10;
        // A row with a blank id is written but skipped on read, which is why ItemCount is 2.
        var blankId = writer.AddItem("");
        blankId["Name"] = "x";
        blankId["Hp"] = 3;
        var marked = writer.AddItem("1002");
        // NullCellMark reads back as Null, and a Null Hp reads back as the column default 50.
        marked["Name"] = ExcelUtility.NullCellMark;
        marked["Hp"] = Data.Null;
        writer.WriteFile(true);

        var setting = new ExcelObject.Setting(path);
        setting.SetIdColumn("Id");
        setting.AddColumn("Name");
        setting.AddColumn("Hp", Types.Number, 50);
        // Mp is not in the file: the read logs "cannot find column: Mp" to standard error and
        // gives Null, so the error stream is captured and restored in finally.
        setting.AddColumn("Mp", Types.Number);
        var reader = new ExcelObject(setting);
        var log = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(log);
        try { reader.ReadFile(); }
        finally { Console.SetError(stderr); }

        Assert.Equal(2, reader.ItemCount);
        Assert.Equal((Data)"Slime", reader.GetItem("1001")["Name"]);
        Assert.Equal((Data)10, reader.GetItem("1001")["Hp"]);
        Assert.Equal(Data.Null, reader.GetItem("1002")["Name"]);
        Assert.Equal((Data)50, reader.GetItem("1002")["Hp"]);
        Assert.Equal(Data.Null, reader.GetItem("1001")["Mp"]);
        Assert.Contains("cannot find column: Mp", log.ToString());
    }

    // Data rows start at firstDataRowNum when written; Edit mode keeps each remaining id in its
    // own row (with cells outside the setting), drops rows of removed ids, appends new ids.
    [Fact]
    public void Excel_EditModeRewritesRowsFromFirstDataRow()
    {
        var path = TempFile("edit.xlsx");
        var writer = Monsters(path, firstDataRowNum: 2);
        // Rows m1 to m5 get Hp 1 to 5, with data starting at row 2.
        for (var i = 1; i <= 5; i++) writer.AddItem("m" + i)["Hp"] = i;
        writer.WriteFile(true);

        // The editor knows no Hp column, yet its write keeps the Hp cells of the rows that remain;
        // the added m6 has none, so it reads back as 50.
        var editor = Monsters(path, firstDataRowNum: 2, hp: false);
        editor.ReadFile();
        Assert.Equal(5, editor.ItemCount);
        Assert.True(editor.RemoveItem("m2"));
        Assert.True(editor.RemoveItem("m3"));
        editor.AddItem("m6")["Name"] = "new";
        editor.WriteFile();

        var reader = Monsters(path, firstDataRowNum: 2);
        reader.ReadFile();
        Assert.Equal(new[] { "m1", "m4", "m5", "m6" }, reader.RowItems.Keys.ToArray());
        Assert.Equal(new Data[] { 1, 4, 5, 50 }, reader.RowItems.Values.Select(item => item["Hp"]).ToArray());

        // A header below a title row: new columns go after the header row's last cell.
        path = TempFile("titled.xlsx");
        // The first write leaves only a "Title" header in row 0, and the next setting puts its own
        // header in row 1.
        var title = new ExcelObject.Setting(path);
        title.SetIdColumn("Title");
        new ExcelObject(title).WriteFile(true);
        var setting = new ExcelObject.Setting(path) { headerRowNum = 1, firstDataRowNum = 2 };
        setting.SetIdColumn("Id");
        setting.AddColumn("A");
        var sheet = new ExcelObject(setting);
        sheet.AddItem("x")["A"] = "a1";
        sheet.WriteFile();
        // C is added to the setting after the first write, so the next write must place it after
        // the last cell of the header row.
        setting.AddColumn("C");
        sheet.ReadFile();
        sheet.GetItem("x")["C"] = "c1";
        sheet.WriteFile();
        sheet.ReadFile();
        Assert.Equal(new Data[] { "a1", "c1" }, new[] { sheet.GetItem("x")["A"], sheet.GetItem("x")["C"] });
    }

    [Fact]
    public void Excel_RejectsBadFilesAndSettings()
    {
        // A path with a .csv extension is rejected.
        Assert.ThrowsAny<Exception>(() => Monsters(TempFile("monsters.csv")).WriteFile(true));

        var path = TempFile("noid.xlsx");
        var setting = new ExcelObject.Setting(path);
        setting.SetIdColumn("Key");
        new ExcelObject(setting).WriteFile(true);
        // The file's id column is named "Key", so a setting asking for "Id" fails with this
        // message.
        var ex = Assert.ThrowsAny<Exception>(() => Monsters(path).ReadFile());
        Assert.Contains("Cannot find id column", ex.Message);

        var repeated = new ExcelObject.Setting(path);
        repeated.SetIdColumn("Key");
        repeated.AddColumn("Name");
        // A column named twice fails both on read and on write, and the path-only reader below
        // shows the failed write left the file readable.
        repeated.AddColumn("Name");
        Assert.ThrowsAny<Exception>(() => new ExcelObject(repeated).ReadFile());
        // A write that fails on the setting leaves the workbook whole.
        Assert.ThrowsAny<Exception>(() => new ExcelObject(repeated).WriteFile());
        Assert.Null(Record.Exception(() => new ExcelObject(path).ReadFile()));

        // The extension check ignores case.
        Assert.True(ExcelUtility.IsExcelFilePath("a.XLSX"));
        // A header row with a missing cell (the file made directly): the gap is skipped.
        var book = new XSSFWorkbook();
        var sheet = book.CreateSheet();
        // Both rows get cells in columns 0 and 2 only, leaving column 1 of the header empty.
        for (var r = 0; r < 2; r++)
        {
            sheet.CreateRow(r).CreateCell(0).SetCellValue(r == 0 ? "Id" : "x");
            sheet.GetRow(r).CreateCell(2).SetCellValue(r == 0 ? "B" : "b");
        }
        path = TempFile("gap.xlsx");
        using (var fs = File.Create(path)) book.Write(fs);
        // Built from a path alone, the reader takes its columns from the header row and still
        // finds row "x".
        var gap = new ExcelObject(path);
        gap.ReadFile();
        Assert.Equal((Data)"b", gap.GetItem("x")["B"]);
    }
}
