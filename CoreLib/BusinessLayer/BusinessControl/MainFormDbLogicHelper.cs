/*
 * Reads and writes a dining table's order through the shared MYSqlDBHelper instance. Opening a
 * table inserts a salecommand row on a connection of its own. Dish lines and total updates run in
 * a transaction that the caller supplies and commits. Kitchen tickets come from
 * SelectSaleDetaille, which finds the table's order and keeps only its status-1 lines. PDAPrint
 * then drops the ticket's XML as a file.
 */
using System;
using System.Data;
using System.IO;
using CoreLib.DataApiLayer.DataModel;
using CoreLib.DataApiLayer.ShareClass;
using MySql.Data.MySqlClient;

namespace CoreLib.BusinessLayer.BusinessControl
{
    /// <summary>
    /// 开台、点菜与厨房打印的数据操作
    /// </summary>
    public class MainFormDbLogicHelper
    {
        private static MYSqlDBHelper Db
        {
            get { return MYSqlDBHelper.UserInstance; }
        }

        /// <summary>
        /// 台上未结的开台单
        /// </summary>
        public DataSet SelectSaleCommand(int hallId, int tableId)
        {
            // Both IDs are bound as parameters, not pasted into the SQL.
            return Db.Query("select * from salecommand where SaleCommand_HallID=@p0 and SaleCommand_TableID=@p1", hallId, tableId);
        }

        public void AddSaleCommand(SaleCommandModel m)
        {
            // The model's SaleCommand_ID is not inserted, and the sale time comes from the
            // server's now(). With a null transaction the insert commits at once on its own
            // connection.
            Db.Execute(null, "insert into salecommand (SaleCommand_HallID, SaleCommand_TableID, SaleCommand_Note, SaleCommand_PropleCount, SaleCommand_Status,"
                + " SaleCommand_Total, SaleCommand_TotalFinal, SaleCommand_Discout, SaleCommand_TotalQte, SaleCommand_ServiceID, SaleCommand_SaleTime)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, now())",
                m.SaleCommand_HallID, m.SaleCommand_TableID, m.SaleCommand_Note, m.SaleCommand_PropleCount, m.SaleCommand_Status,
                m.SaleCommand_Total, m.SaleCommand_TotalFinal, m.SaleCommand_Discout, m.SaleCommand_TotalQte, m.SaleCommand_ServiceID);
        }

        /// <summary>
        /// The insert runs on the connection of tran and stays only if the caller commits; with
        /// null it commits alone on its own connection.
        /// </summary>
        public void AddSaleDetaille(SaleCommandDetaille d, MySqlTransaction tran)
        {
            Db.Execute(tran, "insert into salecommanddetaille (SaleCommandDetaille_SaleCommandID, SaleCommandDetaille_HallID, SaleCommandDetaille_TableID,"
                + " SaleCommandDetaille_StockID, SaleCommandDetaille_Price, SaleCommandDetaille_Qte, SaleCommandDetaille_Discout, SaleCommandDetaille_Total,"
                + " SaleCommandDetaille_TotalFinal, SaleCommandDetaille_CommandDate, SaleCommandDetaille_Oprator, SaleCommandDetaille_Service,"
                + " SaleCommandDetaille_TicketStatus, SaleCommandDetaille_Note, SaleCommandDetaille_DeleteNote, SaleCommandDetaille_StockStatus, SaleCommandDetaille_PrintTimes)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16)",
                d.SaleCommandDetaille_SaleCommandID, d.SaleCommandDetaille_HallID, d.SaleCommandDetaille_TableID,
                d.SaleCommandDetaille_StockID, d.SaleCommandDetaille_Price, d.SaleCommandDetaille_Qte, d.SaleCommandDetaille_Discout, d.SaleCommandDetaille_Total,
                d.SaleCommandDetaille_TotalFinal, d.SaleCommandDetaille_CommandDate, d.SaleCommandDetaille_Oprator, d.SaleCommandDetaille_Service,
                d.SaleCommandDetaille_TicketStatus, d.SaleCommandDetaille_Note, d.SaleCommandDetaille_DeleteNote, d.SaleCommandDetaille_StockStatus, d.SaleCommandDetaille_PrintTimes);
        }

        public void UpdateSaleCommand(SaleCommandModel m, MySqlTransaction tran)
        {
            // Only the four totals are rewritten, on the row matched by SaleCommand_ID; the
            // model's other fields are ignored.
            Db.Execute(tran, "update salecommand set SaleCommand_Total=@p0, SaleCommand_TotalFinal=@p1, SaleCommand_Discout=@p2, SaleCommand_TotalQte=@p3 where SaleCommand_ID=@p4",
                m.SaleCommand_Total, m.SaleCommand_TotalFinal, m.SaleCommand_Discout, m.SaleCommand_TotalQte, m.SaleCommand_ID);
        }

        /// <summary>
        /// 台上还没送厨房的菜（TicketStatus 1），为厨房小票的行
        /// </summary>
        public DataSet SelectSaleDetaille(int hallId, int tableId)
        {
            DataTable command = Db.Call("Salecommand_SelectCommandIDForomHallAndTable", hallId, tableId).Tables[0];
            // The first row of the procedure's first result gives the order ID; with no rows,
            // commandId is 0 and the kitchen query runs for ID 0.
            int commandId = command.Rows.Count > 0 ? Convert.ToInt32(command.Rows[0]["SaleCommand_ID"]) : 0;
            DataSet lines = QueryListById("Mainform_SelectStockForKitchen", DateTime.Now, DateTime.Now, commandId);
            // Select returns an array of rows, so deleting inside the loop is allowed. Lines with
            // any status but 1 are marked deleted: statuses 1, 2, 1 leave two lines.
            foreach (DataRow dr in lines.Tables[0].Select("SaleCommandDetaille_TicketStatus<>1"))
                dr.Delete();
            // AcceptChanges drops the marked rows for good, so callers see only status-1 lines in
            // Rows.
            lines.AcceptChanges();
            return lines;
        }

        /// <summary>
        /// 调用存储过程，参数为起止时间与一个ID
        /// </summary>
        public DataSet QueryListById(string procedure, DateTime begin, DateTime end, int id)
        {
            return Db.Call(procedure, begin, end, id);
        }

        public int ExcuteSql(string sql)
        {
            return Db.Execute(null, sql);
        }

        /// <summary>
        /// 把小票的XML写进PDAPrint文件夹，文件名以小票种类开头，由打印监视器打印
        /// </summary>
        public void PDAPrint(string xml, int commandId, string kind)
        {
            // Kind "K" and order 12 give "K12_" followed by the current tick count and ".xml".
            string name = kind + commandId + "_" + DateTime.Now.Ticks + ".xml";
            // The folder is resolved against the process's current directory and must already
            // exist, or WriteAllText throws; the file is written as UTF-8.
            File.WriteAllText(Path.Combine("PDAPrint", name), xml);
        }
    }
}
