using Utility.DataStruct;
using Utility.ExcelTools;
using Xunit;
using Types = Utility.DataStruct.Data.Types;

[Collection("Serial")]
public class ExcelTests
{
    static string TempFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

    static ExcelObject Monsters(string path, int firstDataRowNum = 1)
    {
        var setting = new ExcelObject.Setting(path) { firstDataRowNum = firstDataRowNum };
        setting.SetIdColumn("Id");
        setting.AddColumn("Name");
        setting.AddColumn("Hp", Types.Number, 50);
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
        var blankId = writer.AddItem("");
        blankId["Name"] = "x";
        blankId["Hp"] = 3;
        var marked = writer.AddItem("1002");
        marked["Name"] = ExcelUtility.NullCellMark;
        marked["Hp"] = Data.Null;
        writer.WriteFile(true);

        var setting = new ExcelObject.Setting(path);
        setting.SetIdColumn("Id");
        setting.AddColumn("Name");
        setting.AddColumn("Hp", Types.Number, 50);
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

    // Data rows start at firstDataRowNum when written; Edit mode drops rows past the new last one.
    [Fact]
    public void Excel_EditModeRewritesRowsFromFirstDataRow()
    {
        var path = TempFile("edit.xlsx");
        var writer = Monsters(path, firstDataRowNum: 2);
        for (var i = 1; i <= 5; i++) writer.AddItem("m" + i)["Hp"] = i;
        writer.WriteFile(true);

        var editor = Monsters(path, firstDataRowNum: 2);
        editor.ReadFile();
        Assert.Equal(5, editor.ItemCount);
        Assert.True(editor.RemoveItem("m3"));
        editor.WriteFile();

        var reader = Monsters(path, firstDataRowNum: 2);
        reader.ReadFile();
        Assert.Equal(new[] { "m1", "m2", "m4", "m5" }, reader.RowItems.Keys.ToArray());
        Assert.Equal((Data)5, reader.GetItem("m5")["Hp"]);
    }

    [Fact]
    public void Excel_RejectsBadFilesAndSettings()
    {
        Assert.ThrowsAny<Exception>(() => Monsters(TempFile("monsters.csv")).WriteFile(true));

        var path = TempFile("noid.xlsx");
        var setting = new ExcelObject.Setting(path);
        setting.SetIdColumn("Key");
        new ExcelObject(setting).WriteFile(true);
        var ex = Assert.ThrowsAny<Exception>(() => Monsters(path).ReadFile());
        Assert.Contains("Cannot find id column", ex.Message);

        var repeated = new ExcelObject.Setting(path);
        repeated.SetIdColumn("Key");
        repeated.AddColumn("Name");
        repeated.AddColumn("Name");
        Assert.ThrowsAny<Exception>(() => new ExcelObject(repeated).ReadFile());
    }
}
