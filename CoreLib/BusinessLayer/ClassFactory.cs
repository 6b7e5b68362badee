/*
 * Holds one shared helper per base table, plus the order helper and the finance helper, all
 * created before any of these fields is first read. Each ListHelper stores only a table name, so
 * the helpers hold no connection and share no state; all database work goes through
 * MYSqlDBHelper.UserInstance.
 */
using CoreLib.BusinessLayer.BusinessControl;

namespace CoreLib.BusinessLayer
{
    /// <summary>
    /// 业务帮助类的唯一入口
    /// </summary>
    public static class ClassFactory
    {
        public static readonly ListHelper UserListHelper = new ListHelper("user");
        public static readonly ListHelper HallListHelper = new ListHelper("hall");
        public static readonly ListHelper TableListHelper = new ListHelper("table");
        public static readonly ListHelper EmpListHelper = new ListHelper("emp");
        public static readonly ListHelper StockListHelper = new ListHelper("stock");
        public static readonly ListHelper StockClseeListHelper = new ListHelper("stockclass");
        public static readonly ListHelper DeleteNoteHelper = new ListHelper("deletenote");
        public static readonly ListHelper MessageListHelper = new ListHelper("message");
        public static readonly MainFormDbLogicHelper MainFormDbLogicHelper = new MainFormDbLogicHelper();
        public static readonly FinanceListHelper FinanceListHelper = new FinanceListHelper();
    }
}
