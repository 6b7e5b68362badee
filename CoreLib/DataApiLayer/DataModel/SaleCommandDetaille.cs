/*
 * One dish line of an order as AddSaleDetaille inserts it. Each property feeds the column of the
 * same name in salecommanddetaille, and SaleCommandID ties the line to its salecommand row.
 * SelectSaleDetaille keeps for kitchen tickets only the lines whose TicketStatus is 1.
 */
using System;

namespace CoreLib.DataApiLayer.DataModel
{
    /// <summary>
    /// 点菜明细（salecommanddetaille）
    /// </summary>
    public class SaleCommandDetaille
    {
        public int SaleCommandDetaille_SaleCommandID { get; set; }
        public int SaleCommandDetaille_HallID { get; set; }
        public int SaleCommandDetaille_TableID { get; set; }
        public int SaleCommandDetaille_StockID { get; set; }
        public double SaleCommandDetaille_Price { get; set; }
        public double SaleCommandDetaille_Qte { get; set; }
        public double SaleCommandDetaille_Discout { get; set; }
        public double SaleCommandDetaille_Total { get; set; }
        public double SaleCommandDetaille_TotalFinal { get; set; }
        /// <summary>
        /// Written as given, unlike the order's sale time, which the server sets.
        /// </summary>
        public DateTime SaleCommandDetaille_CommandDate { get; set; }
        public int SaleCommandDetaille_Oprator { get; set; }
        public int SaleCommandDetaille_Service { get; set; }
        public int SaleCommandDetaille_TicketStatus { get; set; }
        public string SaleCommandDetaille_Note { get; set; }
        public string SaleCommandDetaille_DeleteNote { get; set; }
        public int SaleCommandDetaille_StockStatus { get; set; }
        public int SaleCommandDetaille_PrintTimes { get; set; }
    }
}
