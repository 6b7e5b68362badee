/*
 * Reads every row of one table named at construction; the name is wrapped in backquotes, which
 * lets reserved words such as table serve as names.
 */
using System.Data;
using CoreLib.DataApiLayer.ShareClass;

namespace CoreLib.BusinessLayer.BusinessControl
{
    /// <summary>
    /// 一张基础资料表的全部记录
    /// </summary>
    public class ListHelper
    {
        private readonly string table;

        public ListHelper(string table)
        {
            this.table = table;
        }

        public DataSet GetList()
        {
            return MYSqlDBHelper.UserInstance.Query("select * from `" + table + "`");
        }
    }
}
