namespace Utility.ExcelTools
{
    public static class ExcelUtility
    {
        //Excel中的NULL值标记
        public const string NullCellMark = "#";

        /// <summary>
        /// 是否是excel文件路径
        /// </summary>
        public static bool IsExcelFilePath(string path)
        {
            // The check is case-sensitive, while the workbook loaders lower-case the extension
            // first.
            return path.EndsWith(".xlsx") || path.EndsWith(".xls");
        }
    }
}
