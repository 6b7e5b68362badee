/*
 * Calls a stored procedure with integer IDs, boxed into objects so that the shared database helper
 * binds them in order as @p0, @p1 and so on.
 */
using System.Data;
using CoreLib.DataApiLayer.ShareClass;

namespace CoreLib.BusinessLayer.BusinessControl
{
    public class FinanceListHelper
    {
        /// <summary>
        /// 调用存储过程，参数为一组ID
        /// </summary>
        public DataSet QueryListByIdArray(string procedure, params int[] ids)
        {
            object[] args = new object[ids.Length];
            ids.CopyTo(args, 0);
            return MYSqlDBHelper.UserInstance.Call(procedure, args);
        }
    }
}
