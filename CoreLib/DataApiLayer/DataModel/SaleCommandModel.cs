/*
 * One order of a table, as a salecommand row. AddSaleCommand inserts every field but the ID;
 * UpdateSaleCommand uses the ID to find the row and rewrites only the four totals.
 */
namespace CoreLib.DataApiLayer.DataModel
{
    /// <summary>
    /// 开台单（salecommand）
    /// </summary>
    public class SaleCommandModel
    {
        public int SaleCommand_ID { get; set; }
        public int SaleCommand_HallID { get; set; }
        public int SaleCommand_TableID { get; set; }
        public string SaleCommand_Note { get; set; }
        public int SaleCommand_PropleCount { get; set; }
        public int SaleCommand_Status { get; set; }
        public double SaleCommand_Total { get; set; }
        public double SaleCommand_TotalFinal { get; set; }
        public double SaleCommand_Discout { get; set; }
        public double SaleCommand_TotalQte { get; set; }
        public int SaleCommand_ServiceID { get; set; }
    }
}
