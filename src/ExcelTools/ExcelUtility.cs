/*
 * Holds the cell text that marks an explicit null value, and a case-insensitive check for .xlsx or
 * .xls file paths.
 */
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
            return path.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase) || path.EndsWith(".xls", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
