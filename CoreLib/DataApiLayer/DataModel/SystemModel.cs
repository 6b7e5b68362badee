/*
 * Wraps the TableInfo that PrintClass.PrintTicket reads.
 */
namespace CoreLib.DataApiLayer.DataModel
{
    /// <summary>
    /// 要打印的帐单
    /// </summary>
    public class SystemModel
    {
        public TableInfo TableInfo { get; set; }
    }
}
