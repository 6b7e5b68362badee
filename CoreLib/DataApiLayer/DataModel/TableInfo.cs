/*
 * Plain holder of one table's bill. PrintTicket reads HallName, TableName, TableCount, Emp_Name,
 * TableTime, BilleTable and the two dish IDs. The rows of BilleTable must carry the User_Name,
 * stock, quantity, price and note columns that it prints.
 */
using System;
using System.Data;

namespace CoreLib.DataApiLayer.DataModel
{
    /// <summary>
    /// 一张台的帐单信息：厅、台、人数、服务员、金额，与帐单明细BilleTable
    /// </summary>
    public class TableInfo
    {
        public int Emp_ID { get; set; }
        public string Emp_Name { get; set; }
        public string HallCode { get; set; }
        public int HallID { get; set; }
        public string HallName { get; set; }
        public int SaleCommandID { get; set; }
        public string TableCode { get; set; }
        public string TableName { get; set; }
        public int TableCount { get; set; }
        public DateTime TableTime { get; set; }
        public double TableTotal { get; set; }
        public double Total { get; set; }
        public double TotalFinal { get; set; }
        public double TotalRemise { get; set; }
        public double TotalMustPaye { get; set; }
        public DataView BilleTable { get; set; }
        /// <summary>退菜小票只打印这道菜</summary>
        public int ReturenedArticleID { get; set; }
        /// <summary>催菜小票只打印这道菜</summary>
        public int UrgeArticleID { get; set; }
    }
}
