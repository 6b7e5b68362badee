/*
 * Links an external wx.exe terminal program to the restaurant database and runs a ticket print
 * queue. DCBStart_ItemClick launches wx.exe with this form's window handle; the first WM_H message
 * that comes back carries wx's own handle in LParam, and every later one tells DefWndProc that a
 * request is waiting in WX\TXT\T1.txt. DefWndProc routes the request by its first four characters
 * to a handler for login, opening a table, ordering, kitchen printing, returning or urging a dish,
 * and each handler writes its answer to WX\TXT\R1.txt before DefWndProc signals wx back. The
 * handlers share lookup tables loaded once at construction and the DCBUser map of terminal code to
 * logged-in user id. Independently, PrintTime_Tick prints and deletes one file per tick from the
 * PDAPrint folder, and TongbuBtn_ItemClick exports dishes, classes, requests and return reasons as
 * fixed-width text files for wx.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Runtime.InteropServices;
using System.IO;
using CoreLib;
using CoreLib.DataApiLayer;
using CoreLib.DataApiLayer.ShareClass;
using CoreLib.DataApiLayer.DataModel;
using CoreLib.BusinessLayer;
using CoreLib.BusinessLayer.BusinessControl;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Xml;
using MySql.Data;
using MySql.Data.MySqlClient;
using DevComponents.DotNetBar;
namespace PDAPrint
{
	/// <summary>
	/// PDAMonitor 的摘要说明。
	/// </summary>
	public class PDAMonitor : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>
		/// Drives the print queue. PrintTime_Tick switches it off on entry and back on in its
		/// finally block, so each tick handles at most one file and a slow print cannot start a
		/// second one. It stays off until PDAMonitor_Load enables it.
		/// </summary>
		private System.Windows.Forms.Timer PrintTime;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.Bar bar2;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarLargeButtonItem MiniMamBtn;
		private DevExpress.XtraBars.BarLargeButtonItem CloseBtn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label StatusText;
		private System.Windows.Forms.Label PrintTimesLabel;
		private System.Windows.Forms.Label UserText;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.Label label4;
		private DevExpress.XtraEditors.LabelControl DCBStatus;
		private DevExpress.XtraBars.BarLargeButtonItem DCBStart;
		private DevExpress.XtraEditors.MemoEdit DCBMsg;
		private DevExpress.XtraBars.BarLargeButtonItem TongbuBtn;
		[DllImport("user32.dll ",CharSet=CharSet.Unicode)]
		public static extern IntPtr PostMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam); 
		[DllImport("User32.dll ",EntryPoint="FindWindow")]
		private static extern IntPtr FindWindow(string lpClassName,String lpWindowName); //added for restore window
		[DllImport("user32.dll",CharSet=CharSet.Auto)]
		public static extern int ShowWindow(IntPtr hwnd,int nCmdShow);//added for restore window
		/// <summary>
		/// Takes plain int handles, which is why the wx window handle is also kept as the int
		/// Wx_Handle. The call is synchronous: it returns only after wx has handled the message.
		/// </summary>
		[DllImport("User32.dll",EntryPoint = "SendMessage")]
		private static extern int SendMessage(int hWnd, // handle to destination window  
			int Msg, // message
			int wParam, // first message parameter  
			int lParam // second message parameter  
			);
		/// <summary>
		/// A private message number above WM_USER (0x0400) used in both directions: wx sends it
		/// here to announce itself and then to signal each new request, and this form sends it back
		/// to wx after each reply and, with WM_CLOSE in both parameters, to ask wx to shut down.
		/// </summary>
		private const int WM_H = 0x0500;
		/// <summary>
		/// Sent to wx by DCBBtn_ItemClick together with SC_RESTORE as wParam, to bring the wx
		/// window back from a minimized state.
		/// </summary>
		private const int WM_SYSCOMMAND = 0x0112;
		private const int SC_RESTORE = 0xF120;//恢复动作

		public const int SW_SHOWMAXIMIZED = 3;

		/// <summary>
		/// The standard WM_CLOSE number, but here it is never sent as a message of its own; it only
		/// travels as the wParam and lParam of a WM_H message to wx.
		/// </summary>
		private const int WM_CLOSE = 16;//关闭动作

		/// <summary>
		/// The same wx handle as Wx_Handle, stored as IntPtr from the LParam of the first WM_H
		/// message; it is set only while Wx_Handle is still 0.
		/// </summary>
		private IntPtr Wx_HandlePtr;
		/// <summary>
		/// Relative path, so the folder is resolved against the process's current directory rather
		/// than Application.StartupPath. PrintTime_Tick lists it on every tick and treats every
		/// file in it as a queued ticket.
		/// </summary>
		public DirectoryInfo dir = new DirectoryInfo("PDAPrint");
		/// <summary>
		/// Renders a filled SystemModel as a ticket; PrintTime_Tick passes the ticket kind as its
		/// second argument.
		/// </summary>
		public PrintClass Printclass=new PrintClass();
		/// <summary>
		/// 打印次数
		/// </summary>
		public int PrintTimes=0;
		/// <summary>
		/// WX命令文件
		/// </summary>
		public  IniHelper dcfilepathIniHelper =  new IniHelper ("dcfilepath.ini" ,0);
		/// <summary>
		/// 用户表
		/// </summary>
		public DataTable UserDT = ClassFactory.UserListHelper.GetList().Tables[0];
		/// <summary>
		/// 厅表
		/// </summary>
		public DataTable HallDT = ClassFactory.HallListHelper.GetList().Tables[0];
		/// <summary>
		/// 台表
		/// </summary>
		public DataTable TableDT= ClassFactory.TableListHelper.GetList().Tables[0];
		/// <summary>
		/// 员工表
		/// </summary>
		public DataTable empTable = ClassFactory.EmpListHelper.GetList().Tables[0];
		/// <summary>
		/// 菜品表
		/// </summary>
		public DataTable StockTable =ClassFactory.StockListHelper.GetList().Tables[0];
		/// <summary>
		/// 退菜理由
		/// </summary>
		public DataTable DeleteNoteTable  =ClassFactory.DeleteNoteHelper.GetList().Tables[0];
		/// <summary>
		/// 客户要求
		/// </summary>
		public DataTable MessageTable =ClassFactory.MessageListHelper.GetList().Tables[0];
		/// <summary>
		/// 基站文件
		/// </summary>
		public  IniHelper jizhanIniHelper =  new IniHelper ("基站.ini" ,0);
		/// <summary>
		/// Station label placed in the first line of every reply written to R1.txt, e.g. "DL
		/// 100". PDAMonitor_Load fills it from key PDA1 of section 基站1 in 基站.ini, with "100" when
		/// the key is absent.
		/// </summary>
		public string jizhan="";

		/// <summary>
		/// 点菜保解析哈希表
		/// </summary>
		public Hashtable DCBUser = new Hashtable ();
		public string AppPath="";

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Field initializers run before this body, so by now every lookup DataTable (users, halls,
		/// tables, employees, dishes, return reasons, customer requests) has been loaded from the
		/// database once; a failing query throws out of the constructor, and later database edits
		/// are not seen by the handlers until the form is created again.
		/// </summary>
		public PDAMonitor()
		{
			InitializeComponent();
			// Resets the counter label and the start button to the stopped state, matching
			// Wx_Handle being 0 at start.
			this.PrintTimesLabel.Text = "0";
			this.DCBStart.Glyph = global::PDAPrint.Properties.Resources.cpu_run;
			this.DCBStart.Caption = "启动点菜宝";
		}

		#region hash方法
		/// <summary>
		/// Records which user is logged in on a terminal in DCBUser, keyed by the terminal code
		/// from the request header. Hashtable.Add throws on an existing key, so an old entry is
		/// removed first; a second login on the same terminal therefore replaces the earlier user.
		/// </summary>
		private void InsertLogoinHashTable( string dcbcode,string userid)
		{
			if (DCBUser.Contains (dcbcode))
			{
				DCBUser.Remove (dcbcode);
			}
			DCBUser.Add (dcbcode, userid);

		}
		/// <summary>
		/// Returns the user id stored for a terminal by InsertLogoinHashTable, or -1 when the
		/// terminal has never logged in or its stored id is empty. The stored value comes from
		/// User_ID and is parsed with int.Parse, so a non-numeric id throws into the calling
		/// handler's catch. DCHandle and TCHandle write the result as the operator of each detail
		/// row.
		/// </summary>
		private int FindLogoinHashTable (string dcbcode)
		{
			int findresult = -1;
			if (DCBUser.Contains (dcbcode))
			{
				if (DCBUser[dcbcode]!=null && DCBUser[dcbcode].ToString ()!="")
				{
					findresult =int.Parse (DCBUser[dcbcode].ToString ());
				}
			}
			return findresult;
		}
		/// <summary>
		/// Doubles every single quote so the value stays inside the quoted literal of a
		/// DataTable.Select filter, e.g. code O'1 becomes O''1 and the filter reads
		/// Table_Code='O''1'.
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			return value.Replace("'", "''");
		}
		#endregion

		#region 登录动作
		/// <summary>
		/// 登录处理
		/// </summary>
		private void LogoinHandle(string content)
		{
            // Handles a DL (login) request. It needs exactly two non-empty lines: characters 4–7
            // of the first are the terminal code, characters 11–14 of the second are the user code
            // and everything from character 16 on is the password. Example second line
            // "xxxxxxxxxxx0001 abc" gives user code "0001" and password "abc". The reply's second
            // line starts with "1 " and the user name on success, or "0 " and a reason otherwise.
            string[] lines;

			try
			{
				// Splitting on CRLF with RemoveEmptyEntries means blank lines do not count towards
				// the required line count.
				lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

				if (lines.Length == 2)
				{
					// Substring throws ArgumentOutOfRangeException on a line shorter than the
					// fixed layout; the catch below answers with a server error instead of letting
					// it escape the message loop.
					string dcbcode = lines[0].Substring(4, 4).Trim();
					string usercode = lines[1].Substring(11, 4);
					string password = lines[1].Substring(16, lines[1].Length - 16);
					string userid = "-1";

					// Linear scan of the users loaded at construction; both sides are trimmed
					// before comparing, and the first row whose code and password both match wins.
					foreach (DataRow dr in UserDT.Rows)
					{
						string UserCode = "";
						string UserPassword = "";

						if (dr["User_Code"] != null && dr["User_Code"].ToString() != "")
							UserCode = dr["User_Code"].ToString();
						if (dr["User_Pwd"] != null && dr["User_Pwd"].ToString() != "")
							UserPassword = dr["User_Pwd"].ToString();


						if (UserCode.Trim() == usercode.Trim() && UserPassword.Trim() == password.Trim())
						{
							string UserName = "";
							if(dr["User_Name"]!=null&&dr["User_Name"].ToString()!="")
								UserName=dr["User_Name"].ToString();
							// If the matching row has an empty User_ID, "-1" is stored for the
							// terminal, which FindLogoinHashTable later returns just like an
							// unknown terminal.
							if(dr["User_ID"]!=null&& dr["User_ID"].ToString() != "")
								userid=dr["User_ID"].ToString();

							InsertLogoinHashTable(dcbcode, userid);

							string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";

							// Success reply; unlike the failure replies, its first line carries a
							// trailing space after the station label.
							TxtTooler.WriteToTxtFile(path, new string[] { @"DL   " + jizhan+" ",
																		 "1 "+UserName});
							return;
						}
					}

					// Reached only when no user row matched both code and password; the terminal
					// stays without an entry in DCBUser unless it logged in earlier.
					string path1 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
					TxtTooler.WriteToTxtFile(path1, new string[] { @"DL   " + jizhan,
																	  "0 用户名密码不正确，您点的菜不会被服务器确认。"});
					return;

				}

				// Reached when the request does not have exactly two lines.
				string path2 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path2, new string[] { @"DL   " + jizhan,
															  "0 输入错误"});
				return;
			}
			catch (Exception ex)
			{
				// Any exception, including a too-short line, becomes a reply whose second line
				// holds the full exception text.
				string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path3, new string[] { @"DL   " + jizhan,
															  "0 服务器错误："+ex.ToString ()});
				return;
			}


		}
		#endregion

		#region 开台动作
		private void KTHandle(string content)
		{
			// Handles a KT request that opens a table. The second line holds the table code in
			// characters 0–3, the guest count in 5–6 and an optional employee code from character
			// 8 on; e.g. "A01 04 0012" opens table A01 for 4 guests served by employee 0012. The
			// open is refused when the table is unknown, already has an order, or the employee
			// code is unknown.
			string[] lines;

			try
			{
				lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

				if (lines.Length == 2)
				{
					string tableCode = lines[1].Substring(0, 4).Trim();
					string propleCount = lines[1].Substring(5, 2).Trim();
					string empCode = lines[1].Substring(8, lines[1].Length - 8).Trim();
					// These defaults survive only when the matched table or employee row has an
					// empty ID column; they are then parsed and stored as is.
					string tableID = "-95";
					string hallID = "-63";
					string empID = "-96";
					// Each Select call re-runs the filter; only the first matching row is used for
					// ID and hall.
					if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'").Length > 0)
					{
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString() != "")
							tableID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString();
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString() != "")
							hallID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString();
					}
					else
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"KT   " + jizhan,
														 "没有台号为：" + tableCode + "的台。"});
						return;
					}

					// Any order row already returned for this hall and table counts as an open
					// table, so a second open is refused.
					DataTable dtcount = ClassFactory.MainFormDbLogicHelper.SelectSaleCommand(int.Parse(hallID), int.Parse(tableID)).Tables[0];
					if (dtcount.Rows.Count > 0)
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"KT   " + jizhan,
														 "台号为：" + tableCode + "的台已经开台，不能重复开台。"});
						return;
					}

					// A blank employee code is accepted and leaves empID at its default, which
					// becomes the order's service id.
					if (empCode != "")
					{
						if (empTable.Select("Emp_Code='" + EscapeFilterValue(empCode) + "'").Length > 0)
						{
							if (empTable.Select("Emp_Code='" + EscapeFilterValue(empCode) + "'")[0]["Emp_ID"].ToString() != "")
								empID = empTable.Select("Emp_Code='" + EscapeFilterValue(empCode) + "'")[0]["Emp_ID"].ToString();
						}
						else
						{
							string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
							TxtTooler.WriteToTxtFile(path, new string[] { @"KT   " + jizhan,
														 "没有编号为：" + empCode + "的服务员。"});
							return;
						}
					}

					// The new order starts with status 1 and zero totals; int.Parse on a
					// non-numeric guest count throws and is answered through the catch.
					SaleCommandModel scd = new SaleCommandModel();
					scd.SaleCommand_HallID = int.Parse(hallID);
					scd.SaleCommand_Note = "点菜宝开台";
					scd.SaleCommand_PropleCount = int.Parse(propleCount);
					scd.SaleCommand_Status = 1;
					scd.SaleCommand_TableID = int.Parse(tableID);
					scd.SaleCommand_Total = 0;
					scd.SaleCommand_TotalFinal = 0;
					scd.SaleCommand_Discout = 0;
					scd.SaleCommand_ServiceID =int.Parse(empID);
					ClassFactory.MainFormDbLogicHelper.AddSaleCommand(scd);
					string path5 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
					TxtTooler.WriteToTxtFile(path5, new string[] { @"KT   " + jizhan,
														 tableCode + "开台成功。"});
					return;
				}

				string path1 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path1, new string[] { @"KT   " + jizhan,
															  "开台失败。"});
				return;
			}
			catch (Exception ex)
			{
				string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path3, new string[] { @"KT   " + jizhan,
															  "服务器错误："+ex.ToString ()});
				return;
			}
		}
		#endregion

		#region 点菜动作
		/// <summary>
		/// 根据DCBcode查找菜
		/// </summary>
		/// <param name="DCBCode"></param>
		/// <returns></returns>
		private DataRow LookForStockByDCBCode(string DCBCode)
		{

			// Finds the dish whose Stock_Code, converted the same way SyncStock converts it for
			// the dish file, equals the five-character terminal code. Example: Stock_Code "A12"
			// becomes "9012" after letter conversion and "09012" after padding, so the terminal
			// sends 09012. Returns the first matching row, or null when none matches.
			foreach (DataRow dr in StockTable.Rows)
			{
				string stockcode = "";
				if (dr["Stock_Code"] != null && dr["Stock_Code"].ToString() != "")
					stockcode = dr["Stock_Code"].ToString();
				stockcode = MakeStockCodeForABC(stockcode);
				stockcode = MakeStockCodeForDCB(stockcode);
				if (stockcode == DCBCode)
				{
					return dr;
				}
			}
			return null;
		}
        /// <summary>
        /// Handles a DC (order) request: resolves the table and its current order, then adds one
        /// detail row per item line inside one MySQL transaction and commits only after every line
        /// is written, so a failure on any line leaves none of them stored once the finally block
        /// closes the connection.
        /// </summary>
        private void DCHandle(string content)
        {
            string[] lines;
            MySqlTransaction tran = null;

            try
            {
                lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                if (lines.Length >= 2)
                {
                    string dcbcode = lines[0].Substring(4, 4).Trim();
                    int loginid = FindLogoinHashTable(dcbcode);
                    // The table code here is seven characters wide (0–6), wider than in KTHandle.
                    string tableCode = lines[1].Substring(0, 7).Trim();
                    string tableID = "-987";
                    string hallID = "-789";
                    // Stays 0 when the current order has no service employee; it is written as
                    // each detail row's service id.
                    int salecommid = 0;
                    int serverid = 0;
                    if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'").Length > 0)
                    {
                        if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString() != "")
                            tableID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString();
                        if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString() != "")
                            hallID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString();
                    }
                    else
                    {
                        string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
                        TxtTooler.WriteToTxtFile(path, new string[] { @"DC   " + jizhan,
														 "没有台号为：" + tableCode + "的台。"});
                        return;
                    }
                    // Looks up the table's current order with a stored query; its first row
                    // supplies the order id that every detail row is attached to.
                    DataSet scds = ClassFactory.FinanceListHelper.QueryListByIdArray("Salecommand_SelectCommandIDForomHallAndTable", int.Parse(hallID), int.Parse(tableID));
                    if (scds != null && scds.Tables[0].Rows.Count > 0)
                    {
                        salecommid = int.Parse(scds.Tables[0].Rows[0]["SaleCommand_ID"].ToString());
                        if (scds.Tables[0].Rows[0]["SaleCommand_ServiceID"] != null && scds.Tables[0].Rows[0]["SaleCommand_ServiceID"].ToString() != "")
                        {
                            serverid = int.Parse(scds.Tables[0].Rows[0]["SaleCommand_ServiceID"].ToString());
                        }
                    }
                    else
                    {
                        string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
                        TxtTooler.WriteToTxtFile(path, new string[] { @"DC   " + jizhan,
                                                         tableCode + " 台没有开台，不能点菜。"});
                        return;
                    }

                    // A local that hides the form's PrintTimes counter. It holds the kitchen print
                    // count read for this order, and every new detail row gets that count plus
                    // one.
                    int PrintTimes = 0;
                    DataTable dtPT = ClassFactory.MainFormDbLogicHelper.QueryListById("Mainform_SelectStockForKitchenPrintTimes", DateTime.Now, DateTime.Now, salecommid).Tables[0];
                    if (dtPT.Rows.Count > 0)
                    {
                        if (dtPT.Rows[0]["times"] != null && dtPT.Rows[0]["times"].ToString() != "")
                        {
                            PrintTimes = int.Parse(dtPT.Rows[0]["times"].ToString());
                        }
                    }


                    string err = "";
                    // The error text returned through err is not inspected; a failed open shows up
                    // as an exception when tran is used.
                    tran = CoreLib.DataApiLayer.ShareClass.MYSqlDBHelper.UserInstance.OpenSqlTran(ref err);
                    double Total = 0;
                    double TotalFinal = 0;
                    double Discout = 0;
                    double Qty = 0;
                    // Starts at index 1, so the second line, which also carries the table code, is
                    // parsed as an item as well when it is long enough.
                    for (int j = 1; j < lines.Length; j++)
                    {
                        string s = lines[j];
                        // Only lines longer than 45 characters are item lines; shorter ones are
                        // skipped without any reply about them.
                        if (s.Length > 45)
                        {
                            // Fixed item layout: characters 8–12 dish code, 13–17 quantity, 18–21
                            // customer request number.
                            string stockcode = s.Substring(8, 5).Trim();
                            string qty = s.Substring(13, 5).Trim();
                            string pcode = s.Substring(18, 4).Trim();
                            // The request number is a row position in MessageTable, e.g. "0002"
                            // selects the third row; an empty number gives an empty note, and a
                            // non-numeric one throws before commit.
                            string note = FindMessageByDCBCode(pcode);

                            double Price = 0;
                            double qte = 0;
                            double Discount = 0;
                            double total = 0;
                            double totalfinal = 0;

                            DataRow drsr = LookForStockByDCBCode(stockcode);
                            // Item lines whose dish code matches no dish are skipped and the order
                            // still reports success.
                            if (drsr != null)
                            {
                                DateTime dt = System.DateTime.Now;
                                if (drsr["Stock_SalePrice"] != null && drsr["Stock_SalePrice"].ToString() != "")
                                {
                                    Price = double.Parse(drsr["Stock_SalePrice"].ToString());
                                }
                                qte = double.Parse(qty);
                                // Price times quantity with no discount, e.g. price 28.5 and
                                // quantity 2 give 57 for both total and final total.
                                total = Price * qte;
                                totalfinal = Price * qte;
                                SaleCommandDetaille scd = new SaleCommandDetaille();
                                scd.SaleCommandDetaille_HallID = int.Parse(hallID);
                                scd.SaleCommandDetaille_TableID = int.Parse(tableID);
                                scd.SaleCommandDetaille_StockID = int.Parse(drsr["Stock_ID"].ToString());
                                scd.SaleCommandDetaille_Price = Price;
                                scd.SaleCommandDetaille_Qte = qte;
                                scd.SaleCommandDetaille_Discout = Discount;
                                scd.SaleCommandDetaille_Total = Price * qte;
                                scd.SaleCommandDetaille_TotalFinal = Price * qte;
                                scd.SaleCommandDetaille_CommandDate = dt;
                                scd.SaleCommandDetaille_SaleCommandID = salecommid;
                                scd.SaleCommandDetaille_Oprator = loginid;
                                scd.SaleCommandDetaille_Service = serverid;
                                scd.SaleCommandDetaille_TicketStatus = 1;
                                scd.SaleCommandDetaille_Note = note;
                                scd.SaleCommandDetaille_DeleteNote = "";
                                scd.SaleCommandDetaille_StockStatus = 1;
                                scd.SaleCommandDetaille_PrintTimes = PrintTimes + 1;
                                ClassFactory.MainFormDbLogicHelper.AddSaleDetaille(scd, tran);
                                // Running sums over the item lines of this request only; scm
                                // carries them after every item, and how the order row combines
                                // them is decided by UpdateSaleCommand.
                                Total += total;
                                Discout += Discount;
                                TotalFinal += totalfinal;
                                Qty += qte;
                                SaleCommandModel scm = new SaleCommandModel();
                                scm.SaleCommand_ID = salecommid;
                                scm.SaleCommand_Total = Total;
                                scm.SaleCommand_TotalFinal = TotalFinal;
                                scm.SaleCommand_Discout = Discout;
                                scm.SaleCommand_TotalQte = Qty;
                                ClassFactory.MainFormDbLogicHelper.UpdateSaleCommand(scm, tran);
                            }
                        }
                    }
                    // Reached only when every item line was written without an exception; the
                    // success reply is written after the commit.
                    tran.Commit();
                    string path1 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
                    TxtTooler.WriteToTxtFile(path1, new string[] { @"DC   " + jizhan,
														 tableCode + " 号台点菜成功。"});
                    return;
                }

                string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
                TxtTooler.WriteToTxtFile(path3, new string[] { @"DC   " + jizhan,
															  "0 输入错误"});
                return;
            }
            catch (Exception ex)
            {
                string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
                TxtTooler.WriteToTxtFile(path3, new string[] { @"DC   " + jizhan,
															  "0 服务器错误：" + ex.ToString() });
                return;
            }
            finally
            {
                // Closing the connection rolls back what was not committed.
                if (tran != null)
                    tran.Connection.Close();
            }
        }
		#endregion

		#region 打印厨单
		private void PrintKichenHandle(string content)
		{
			// Handles a DYDC request that prints the kitchen ticket for a table. It needs exactly
			// two lines, the second holding a seven-character table code. An unknown table, a
			// table without an order, or an order with status "4" is refused; otherwise all detail
			// rows of the table are serialized and handed to PDAPrint with the tag "chufangdan".
			string[] lines;

			try
			{
				lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

				if (lines.Length == 2)
				{
					string tableCode = lines[1].Substring(0, 7).Trim();
					string tableID = "-987";
					string hallID = "-789";
					int salecommid = 0;
					string SaleCommand_Status = "1";
					if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'").Length > 0)
					{
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString() != "")
							tableID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString();
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString() != "")
							hallID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString();
					}
					else
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"DYDC   " + jizhan,
														 "没有台号为：" + tableCode + "的台。"});
						return;
					}
					DataSet scds = ClassFactory.FinanceListHelper.QueryListByIdArray("Salecommand_SelectCommandIDForomHallAndTable", int.Parse(hallID), int.Parse(tableID));
					if (scds != null && scds.Tables[0].Rows.Count > 0)
					{
						salecommid = int.Parse(scds.Tables[0].Rows[0]["SaleCommand_ID"].ToString());
						// Only status "4" stops printing here; any other status is accepted.
						SaleCommand_Status = scds.Tables[0].Rows[0]["SaleCommand_Status"].ToString();
						if (SaleCommand_Status == "4")
						{
							string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
							TxtTooler.WriteToTxtFile(path, new string[] { @"DYDC   " + jizhan,
														 tableCode + " 台为停用台，不能打印。"});
							return;
						}
					}
					else
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"DYDC   " + jizhan,
														 tableCode + " 台没有点单，不能打印。"});
						return;
					}

					// When the table has no detail rows nothing is sent to print, yet the success
					// reply below is still written.
					DataTable dt = ClassFactory.MainFormDbLogicHelper.SelectSaleDetaille(int.Parse(hallID), int.Parse(tableID)).Tables[0];
					if (dt != null)
					{
						if (dt.Rows.Count > 0)
						{
							// The detail rows go out as XML that embeds its own schema, from
							// CDataToXml.
							string xml = CDataToXml(dt);
							// Three fixed substrings of the serialized XML are rewritten, in this
							// order and at every occurrence, before the text is passed on.
							xml = xml.Replace(".CF", "");
							xml = xml.Replace("6.3.4.0", "5.2.3.0");
							xml = xml.Replace("c5687fc88969c44d", "C5205FB395A414BA");
							// PrintTime_Tick picks the kitchen layout for any queued file whose
							// path contains this same tag text.
							ClassFactory.MainFormDbLogicHelper.PDAPrint(xml, salecommid, "chufangdan");
							// After the print call every detail row of the order, not only the
							// ones just sent, is set to ticket status 2.
							ClassFactory.MainFormDbLogicHelper.ExcuteSql
								("update salecommanddetaille set SaleCommandDetaille_TicketStatus=2 where SaleCommandDetaille_SaleCommandID=" + salecommid);

						}

					}
					string path1 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
					TxtTooler.WriteToTxtFile(path1, new string[] { @"DYDC   " + jizhan,
														 "台号：" + tableCode + " 打印成功。"});

					return;

				}

				string path2 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path2, new string[] { @"DYDC   " + jizhan,
															  "输入错误"});
				return;
			}
			catch (Exception ex)
			{
				string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path3, new string[] { @"DYDC   " + jizhan,
															  "服务器错误：" + ex.ToString()});
				return;
			}
		}
		#endregion

		#region 退菜动作
		/// <summary>
		/// 根据DCBcode找退菜理由
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string FindDelMsgByDCBCode(string code)
		{
			// Returns the DeleteNote_Text of the row at position code in DeleteNoteTable, e.g.
			// "03" gives the fourth row. An empty code or a position past the last row gives an
			// empty string, and a non-numeric code throws. The positions match the two-digit
			// numbering SyncDeleteMessage writes as long as both read rows in the same order.
			string Message = "";
			if (code != "")
			{
				int pt = int.Parse(code);
				int i = 0;
				foreach (DataRow dr in DeleteNoteTable.Rows)
				{
					if (pt == i)
					{
						if(DeleteNoteTable.Rows[i]["DeleteNote_Text"]!=null)
							Message=DeleteNoteTable.Rows[i]["DeleteNote_Text"].ToString();
					}
					i++;
				}
			}
			return Message;
		}
		/// <summary>
		/// 根据DCBcode找客户需求
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string FindMessageByDCBCode(string code)
		{
			// Returns the Message_Msg of the row at position code in MessageTable, e.g. "002"
			// gives the third row. An empty code or a position past the last row gives an empty
			// string, and a non-numeric code throws. The positions match the three-digit numbering
			// SyncMessage writes as long as both read rows in the same order.
			string Text = "";
			if (code != "")
			{
				int pt = int.Parse(code);
				int i = 0;
				foreach (DataRow dr in MessageTable.Rows)
				{
					if (pt == i)
					{
						if(MessageTable.Rows[i]["Message_Msg"]!=null)
							Text=MessageTable.Rows[i]["Message_Msg"].ToString();
					}
					i++;
				}
			}
			return Text;
		}
		/// <summary>
		/// Handles a TC (return) request. Only the second line is read, so one request returns one
		/// dish: characters 0–6 table code, 8–12 dish code, 13–19 quantity, 20–30 return reason
		/// number. The return is stored as a detail row with negated quantity and totals inside a
		/// transaction.
		/// </summary>
		private void TCHandle(string content)
		{
			string[] lines;
			MySqlTransaction tran = null;

			try
			{
				lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                
				if (lines.Length >=2)
				{
					string dcbcode = lines[0].Substring(4, 4).Trim();
					int loginid=FindLogoinHashTable (dcbcode) ;
					string strmsg = lines[1];
					string tableCode = lines[1].Substring(0, 7).Trim();
					string tableID = "-987";
					string hallID = "-789";
					int salecommid = 0;
					if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'").Length > 0)
					{
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString() != "")
							tableID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString();
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString() != "")
							hallID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString();
					}
					else
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"TC   " + jizhan,
														 "没有台号为：" + tableCode + "的台。"});
						return;
					}
					DataSet scds = ClassFactory.FinanceListHelper.QueryListByIdArray("Salecommand_SelectCommandIDForomHallAndTable", int.Parse(hallID), int.Parse(tableID));
					if (scds != null && scds.Tables[0].Rows.Count > 0)
					{
						salecommid = int.Parse(scds.Tables[0].Rows[0]["SaleCommand_ID"].ToString());
					}
					else
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"TC   " + jizhan,
														 tableCode + " 台没有开台，不能退菜。"});
						return;
					}

					// Same shadowing local as in DCHandle: the order's kitchen print count, and
					// the new row gets that count plus one.
					int PrintTimes = 0;
					DataTable dtPT = ClassFactory.MainFormDbLogicHelper.QueryListById("Mainform_SelectStockForKitchenPrintTimes", DateTime.Now, DateTime.Now, salecommid).Tables[0];
					if (dtPT.Rows.Count > 0)
					{
						if (dtPT.Rows[0]["times"] != null && dtPT.Rows[0]["times"].ToString() != "")
						{
							PrintTimes = int.Parse(dtPT.Rows[0]["times"].ToString());
						}
					}

					string err = "";
					tran = CoreLib.DataApiLayer.ShareClass.MYSqlDBHelper.UserInstance.OpenSqlTran(ref err);
                    string stockcode = strmsg.Substring(8, 5).Trim();
                    string qty = strmsg.Substring(13, 7).Trim();
                    string pcode = strmsg.Substring(20, 11).Trim();
                    string note = FindDelMsgByDCBCode(pcode);

						double Price = 0;
                            double qte = 0;
							double Discount = 0;

                            DataRow drsr = LookForStockByDCBCode(stockcode);
                            // An unknown dish code writes no row but still commits and replies
                            // with success.
                            if (drsr != null)
                            {
								DateTime dt = System.DateTime.Now;
                                if (drsr["Stock_SalePrice"] != null && drsr["Stock_SalePrice"].ToString() != "")
                                {
                                    Price = double.Parse(drsr["Stock_SalePrice"].ToString());
                                }
                                qte = double.Parse(qty);
                                SaleCommandDetaille scd = new SaleCommandDetaille();
                                scd.SaleCommandDetaille_HallID = int.Parse(hallID);
                                scd.SaleCommandDetaille_TableID = int.Parse(tableID);
                                scd.SaleCommandDetaille_StockID = int.Parse(drsr["Stock_ID"].ToString());
                                scd.SaleCommandDetaille_Price = Price;
                                // Quantity and totals are negated so sums over the detail rows
                                // subtract the returned dish; e.g. price 20 and quantity 1 give
                                // Qte -1 and Total -20.
                                scd.SaleCommandDetaille_Qte = -1 * qte;
                                scd.SaleCommandDetaille_Discout = Discount;
                                scd.SaleCommandDetaille_Total = -1 * Price * qte;
                                scd.SaleCommandDetaille_TotalFinal = -1 * Price * qte;
                                scd.SaleCommandDetaille_CommandDate = dt;
                                scd.SaleCommandDetaille_SaleCommandID = salecommid;
                                scd.SaleCommandDetaille_Oprator = loginid;
                                // Ticket status 0 and stock status 3 set this row apart from
                                // ordered rows, which DCHandle writes with 1 and 1; the reason
                                // goes into DeleteNote and Note stays empty.
                                scd.SaleCommandDetaille_TicketStatus = 0;
                                scd.SaleCommandDetaille_Note = "";
                                scd.SaleCommandDetaille_DeleteNote = note;
                                scd.SaleCommandDetaille_StockStatus = 3;
                                scd.SaleCommandDetaille_PrintTimes = PrintTimes + 1;
                                ClassFactory.MainFormDbLogicHelper.AddSaleDetaille(scd, tran);
                            }
                    tran.Commit();
                    string path1 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
                    TxtTooler.WriteToTxtFile(path1, new string[] { @"TC   " + jizhan,
					                                               tableCode + " 号台退菜成功。"});
					return;
				}

				string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path3, new string[] { @"TC   " + jizhan,
															  "输入错误"});
				return;
			}
			catch (Exception ex)
			{
				string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path3, new string[] { @"TC   " + jizhan,
															  "服务器错误：" + ex.ToString()});
				return;
			}
			finally
			{
				// Closing the connection rolls back what was not committed.
				if (tran != null)
					tran.Connection.Close();
			}
		}


		#endregion

		#region 催菜动作
		/// <summary>
		/// Handles a CPCC request that urges a dish. It resolves the table's current order and the
		/// dish from characters 8–12 of the second line, then sends the order's kitchen rows to
		/// PDAPrint with the tag "cuicaidan@&lt;stock id&gt;@". An unknown dish sends nothing but
		/// still replies with success.
		/// </summary>
		private void CPCCHandle(string content)
		{
            string[] lines;

			try
			{
				lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

				if (lines.Length >= 2)
				{
					string dcbcode = lines[0].Substring(4, 4).Trim();
					int loginid=FindLogoinHashTable (dcbcode) ;
					string strmsg = lines[1];
					string tableCode = lines[1].Substring(0, 7).Trim();
					string tableID = "-987";
					string hallID = "-789";
					int salecommid = 0;
					if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'").Length > 0)
					{
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString() != "")
							tableID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_ID"].ToString();
						if (TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString() != "")
							hallID = TableDT.Select("Table_Code='" + EscapeFilterValue(tableCode) + "'")[0]["Table_HallID"].ToString();
					}
					else
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"CPCC   " + jizhan,
														 "没有台号为：" + tableCode + "的台。"});
						return;
					}
					DataSet scds = ClassFactory.FinanceListHelper.QueryListByIdArray("Salecommand_SelectCommandIDForomHallAndTable", int.Parse(hallID), int.Parse(tableID));
					if (scds != null && scds.Tables[0].Rows.Count > 0)
					{
						salecommid = int.Parse(scds.Tables[0].Rows[0]["SaleCommand_ID"].ToString());
					}
					else
					{
						string path = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
						TxtTooler.WriteToTxtFile(path, new string[] { @"CPCC   " + jizhan,
														 tableCode + " 台没有开台，不能催菜。"});
						return;
					}

                    string stockcode = strmsg.Substring(8, 5).Trim();
                    DataRow drsr = LookForStockByDCBCode(stockcode);
                    if (drsr != null)
                    {
						int stockid = int.Parse(drsr["Stock_ID"].ToString());
						SystemModel sysmodel=new SystemModel ();
						sysmodel.TableInfo=new TableInfo();
						sysmodel.TableInfo.UrgeArticleID=stockid;
						sysmodel.TableInfo.SaleCommandID=salecommid;
						// The kitchen rows are read through a stored query for this order; both
						// date arguments are the current time.
						sysmodel.TableInfo.BilleTable = ClassFactory.MainFormDbLogicHelper.QueryListById("Mainform_SelectStockForKitchen", DateTime.Now, DateTime.Now, salecommid).Tables[0].DefaultView;
							string xml = CDataToXml(sysmodel.TableInfo.BilleTable.Table);
							xml = xml.Replace(".CF", "");
							xml = xml.Replace("6.3.4.0", "5.2.3.0");
							xml = xml.Replace("c5687fc88969c44d", "C5205FB395A414BA");
							// The stock id between the two '@' characters is what PrintTime_Tick
							// splits out of a queued file's path to set UrgeArticleID, e.g.
							// "cuicaidan@17@" gives 17.
							ClassFactory.MainFormDbLogicHelper.PDAPrint(xml,sysmodel.TableInfo.SaleCommandID,"cuicaidan@"+sysmodel.TableInfo.UrgeArticleID.ToString()+"@");
					}
					string path1 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
					TxtTooler.WriteToTxtFile(path1, new string[] { @"CPCC   " + jizhan,
														 tableCode + " 号台催菜成功。"});

					return;

				}

				string path2 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path2, new string[] { @"CPCC   " + jizhan,
															  "输入错误"});
				return;
			}
			catch (Exception ex)
			{
				string path3 = System.Windows.Forms.Application.StartupPath + @"\WX\TXT\R1.txt";
				TxtTooler.WriteToTxtFile(path3, new string[] { @"CPCC   " + jizhan,
															  "服务器错误：" + ex.ToString()});
				return;
			}
		}
		#endregion

        /// <summary>
        /// The wx window handle; 0 means wx has not announced itself. The first WM_H received while
        /// it is 0 sets it, and DCBStart_ItemClick resets it to 0 on stop so the next start is
        /// treated as a new announcement.
        /// </summary>
        private int Wx_Handle=0;
		/// <summary>
		/// 重写消息
		/// </summary>
		/// <param name="m"></param>
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
			// WM_H is handled here and never passed on, all other messages go to the base. While
			// Wx_Handle is 0 a WM_H is only the announcement from wx; afterwards each WM_H means a
			// request is waiting in T1.txt, which is read, shown in DCBMsg and dispatched by its
			// command word.
			switch(m.Msg)
			{
				case WM_H:
					if (Wx_Handle == 0)
					{
						this.DCBStatus.Text = "点菜宝程序启动成功。";
						Wx_HandlePtr = m.LParam;
						Wx_Handle = m.LParam.ToInt32();
					}
					else
					{
						string content = TxtTooler.ReadFromTxtFile(System.Windows.Forms.Application.StartupPath + @"\WX\TXT\T1.txt");
						this.DCBMsg.Text = content;

						// The command is the first four characters trimmed, so "DL  " becomes "DL"
						// and "DYDC" stays as is; shorter content is used whole. A command
						// matching none of the six branches gets no reply written to R1.txt.
						string dcbcomm = content.Length >= 4 ? content.Substring (0,4) : content;
						dcbcomm=dcbcomm.Trim ();
						if (dcbcomm == "DL")
						{
							LogoinHandle (content);
						}
						else if (dcbcomm == "KT")
						{
							KTHandle (content);
						}
						else if (dcbcomm == "DC")
						{
							DCHandle (content);
						}
						else if (dcbcomm == "DYDC")
						{
							PrintKichenHandle (content);
						}
						else if (dcbcomm == "TC")
						{
							TCHandle (content);
						}
						else if (dcbcomm == "CPCC")
						{
							CPCCHandle (content);
						}
						// Sent only after the handler has written R1.txt, so wx is told once the
						// reply file is complete; it is also sent when no handler matched. Both
						// parameters carry this form's handle.
						SendMessage (Wx_Handle, WM_H, this.Handle.ToInt32 (),this.Handle.ToInt32 ());
					}
					break;
				default:
					base.DefWndProc (ref  m);
					break;
			}

		}


		/// <summary>
		/// Serializes a DataTable with its schema to a UTF-16 memory stream, then reads the bytes
		/// back from position 0 and decodes them with UTF-16, trimming the result. A null table
		/// gives an empty string. The finally block closes the writer and stream once the writer
		/// exists.
		/// </summary>
		public static string CDataToXml(DataTable dt)
		{
			if (dt != null)
			{
				MemoryStream ms = null;
				XmlTextWriter XmlWt = null;
				try
				{
					ms = new MemoryStream();
					XmlWt = new XmlTextWriter(ms, Encoding.Unicode);//实例化XML写入器
					// WriteSchema puts the column definitions in front of the rows, so a reader
					// can rebuild the table without a separate schema.
					dt.WriteXml(XmlWt, XmlWriteMode.WriteSchema);//调用方法WriteXml把DataTable填充
					int count = (int)ms.Length;
					byte[] temp = new Byte[count];
					ms.Seek(0, SeekOrigin.Begin);
					ms.Read(temp, 0, count);
					UnicodeEncoding ucode = new UnicodeEncoding();
					return ucode.GetString(temp, 0, temp.Length).Trim();
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (XmlWt != null)
					{
						XmlWt.Close();
						ms.Close();
						ms.Dispose();
					}
				}
			}
			return "";
		}

		#region 打印主流程
		/// <summary>
		/// Loads a queued file into a new DataTable, or returns null when the file no longer
		/// exists. DataTable.ReadXml needs the schema inside the file; a file without one throws,
		/// which PrintTime_Tick's catch reports and deletes.
		/// </summary>
		public DataTable ReadParametreDataTable(string fileName)
		{
			if (File.Exists(fileName))
			{
				DataTable dt = new DataTable();
				dt.ReadXml(fileName);
				return dt;
			}
			return null;
		}
		private void PDAMonitor_Load(object sender, System.EventArgs e)
		{
			// Starts the print queue with the timer's default interval, since InitializeComponent
			// sets none.
			this.PrintTime.Enabled = true;
			this.jizhan = this.jizhanIniHelper.ReadString ("基站1", "PDA1", "100");
		}
        
		/// <summary>
		/// Takes the first file the folder listing returns, builds a SystemModel from its first row
		/// plus the order row in salecommand, picks the ticket kind from words in the file path,
		/// prints, then deletes the file and counts it. A path containing none of the three words
		/// prints nothing but is still deleted and counted.
		/// </summary>
		private void PrintTime_Tick(object sender, System.EventArgs e)
		{
			this.PrintTime.Enabled=false ;
			FileInfo[] fs=null;
			try
			{
				fs=dir.GetFiles();
				if(fs.Length>0)
				{

					//状态显示
					this.StatusText.Text="正在打印文档";
					string path=fs[0].FullName ;
					DataTable PrintDT=ReadParametreDataTable (path) ;
					//帐单信息
					SystemModel sysmodel=new SystemModel ();
					// With no rows in the file, the order lookup is skipped and sysmodel keeps
					// whatever SystemModel's constructor sets.
					if(PrintDT.Rows.Count>0)
					{
						//从帐单表获得最基本的流水号、金额等

						//流水号
						string commandno="-100";
						if(PrintDT.Rows[0]["SaleCommandDetaille_SaleCommandID"]!=null && PrintDT.Rows[0]["SaleCommandDetaille_SaleCommandID"].ToString ()!="")
							commandno=PrintDT.Rows[0]["SaleCommandDetaille_SaleCommandID"].ToString ();
						int commandid;
						// A missing or non-numeric order id falls back to -100, and the file is
						// then printed without table data when no order row comes back.
						if(!int.TryParse(commandno,out commandid))
							commandid=-100;
						string err="";
						DataTable CommandDT=CoreLib.DataApiLayer.ShareClass.MYSqlDBHelper.UserInstance.SelectSQL("select * from salecommand where SaleCommand_ID="+commandid,ref err).Tables[0];
						if(CommandDT.Rows.Count>0)
						{
							// Direct casts such as (string) and (int) throw on DBNull or on
							// another column type; the catch then reports the error and deletes
							// the file.
							this.UserText.Text =(string)PrintDT.Rows[0]["User_Name"];
							TableInfo tableinfo=new TableInfo();

							//接收服务员
							if(PrintDT.Rows[0]["Emp_ID"]!=null && PrintDT.Rows[0]["Emp_ID"].ToString ()!="")
								tableinfo.Emp_ID=int.Parse (PrintDT.Rows[0]["Emp_ID"].ToString ());
							if(PrintDT.Rows[0]["Emp_Name"]!=null)
								tableinfo.Emp_Name=PrintDT.Rows[0]["Emp_Name"].ToString ();

							//台信息
							if(PrintDT.Rows[0]["Hall_Code"]!=null)
								tableinfo.HallCode=(string)PrintDT.Rows[0]["Hall_Code"];
							if(PrintDT.Rows[0]["Hall_ID"]!=null && PrintDT.Rows[0]["Hall_ID"].ToString ()!="")
								tableinfo.HallID=(int)PrintDT.Rows[0]["Hall_ID"];
							if(PrintDT.Rows[0]["Hall_Name"]!=null)
								tableinfo.HallName=(string)PrintDT.Rows[0]["Hall_Name"];
							if(PrintDT.Rows[0]["SaleCommandDetaille_SaleCommandID"]!=null && PrintDT.Rows[0]["SaleCommandDetaille_SaleCommandID"].ToString ()!="")
								tableinfo.SaleCommandID= int.Parse(PrintDT.Rows[0]["SaleCommandDetaille_SaleCommandID"].ToString ());
							if(PrintDT.Rows[0]["Table_Code"]!=null)
								tableinfo.TableCode=(string)PrintDT.Rows[0]["Table_Code"];

							//开台信息
							if(CommandDT.Rows[0]["SaleCommand_PropleCount"]!=null)
								tableinfo.TableCount=(int)CommandDT.Rows[0]["SaleCommand_PropleCount"];
							if(PrintDT.Rows[0]["Table_Code"]!=null)
								tableinfo.TableName=(string)PrintDT.Rows[0]["Table_Code"];
							// TableTotal and Total both come from SaleCommand_Total, and
							// TotalMustPaye repeats SaleCommand_TotalFinal.
							tableinfo.TableTotal=(double)CommandDT.Rows[0]["SaleCommand_Total"];
							tableinfo.Total=(double)CommandDT.Rows[0]["SaleCommand_Total"];
							tableinfo.TotalFinal=(double)CommandDT.Rows[0]["SaleCommand_TotalFinal"];
							tableinfo.TotalRemise=(double)CommandDT.Rows[0]["SaleCommand_Discout"];
							tableinfo.TotalMustPaye=(double)CommandDT.Rows[0]["SaleCommand_TotalFinal"];
							if(CommandDT.Rows[0]["SaleCommand_SaleTime"]!=null && CommandDT.Rows[0]["SaleCommand_SaleTime"].ToString ()!="")
								tableinfo.TableTime=DateTime.Parse (CommandDT.Rows[0]["SaleCommand_SaleTime"].ToString ());

							this.StatusText.Text="大厅："+tableinfo.HallName+" 桌号："+tableinfo.TableName;
							sysmodel.TableInfo=tableinfo;
							// The whole file, not only its first row, becomes the bill lines of
							// the ticket.
							sysmodel.TableInfo.BilleTable=PrintDT.DefaultView;
						}
					}
					//开始打印
					if(path.IndexOf("chufangdan") >= 0)
					{
						Printclass.PrintTicket(sysmodel,"厨房小票") ;
					}
					else if(path.IndexOf("tuicai") >= 0)
					{
						// Splitting the path on '@' gives the stock id in the second part, e.g.
						// "...tuicai@25@..." gives 25; fewer than three parts or an empty id gives
						// -99.
						string[] split=path.Split ('@');
						if(split.Length>2 && split[1]!="")
							sysmodel.TableInfo.ReturenedArticleID = int.Parse (split[1]); 
						else
							sysmodel.TableInfo.ReturenedArticleID = -99;
						Printclass.PrintTicket(sysmodel,"退菜小票") ;
					}
					else if(path.IndexOf("cuicaidan") >= 0)
					{
						string[] split=path.Split ('@');
						if(split.Length>2 && split[1]!="")
							sysmodel.TableInfo.UrgeArticleID = int.Parse (split[1]);
						else
							sysmodel.TableInfo.UrgeArticleID=-99;

						Printclass.PrintTicket(sysmodel, "催菜小票") ;
					}

					// Deleted only after PrintTicket returns, so a file whose printing throws is
					// handled by the catch below instead.
					fs[0].Delete();
					// The form's PrintTimes field counts printed files for this session only; the
					// handlers' locals of the same name do not touch it.
					PrintTimes++;
					PrintTimesLabel.Text=PrintTimes.ToString();
				}
			}
            catch (Exception ex)
			{
				// A ticket that cannot be read, or whose order is gone, is shown and taken away so that it
				// does not hold up the others; without a printer it waits.
				this.StatusText.Text = "打印失败：" + ex.Message;
				if (fs != null && fs.Length > 0 && !(ex is System.Drawing.Printing.InvalidPrinterException))
					fs[0].Delete();
			}
			finally
			{
			    // Re-enabled on every path, including failures, so the queue keeps running.
			    this.PrintTime.Enabled=true;
			}
			
		}
		#endregion

		//关闭WX程序
		private void KillWM()
		{
			// Kills every running process whose name is "wx" in any letter case, not only the one
			// this form started.
			Process[] Processes = Process.GetProcesses();
			for (int i = 0; i < Processes.Length; i++)
			{
				if (Processes[i].ProcessName.ToLower() == "wx")
				{
					Processes[i].Kill();
				}
			} 
		}
		//关闭=结束所有操作
		private void CloseBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Confirmation comes first; on OK, wx is asked to close and killed only when it has
			// announced itself, and the application exits either way.
			if (DevComponents.DotNetBar.MessageBoxEx.Show("您确认要关闭？关闭后程序将无法打印PDA端发送过来的任何文档。", "注意", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
			{
                if (this.Wx_Handle > 0)
                {
                    SendMessage(Wx_Handle, WM_H, WM_CLOSE, WM_CLOSE);//发出关闭的消息
					KillWM();
					this.DCBStatus.Text="点菜宝退出成功。";
                }
			    Application.Exit(); 
			}
			
		}
		//最小化到系统托盘，真托盘
		private void MiniMamBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
            // Hides the form and shows the tray icon; a double click on the icon reverses both
            // steps.
            this.Hide();
            this.notifyIcon1.Visible = true;
		}

		private void notifyIcon1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            this.notifyIcon1.Visible = false;
			this.Show();
		}
		//激活/关闭填写登录密码界面
		private void DCBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
		    // Restores the wx window through WM_SYSCOMMAND with SC_RESTORE, only once wx has
		    // announced its handle.
		    if (this.Wx_Handle > 0)
		    {
		    	SendMessage(Wx_Handle, WM_SYSCOMMAND, SC_RESTORE,0);
			    this.DCBStatus.Text="点菜宝退出成功。";
		    }
		}

		/// <summary>
		/// The button caption is the only record of the started or stopped state, so this swaps
		/// caption and icon between "启动点菜宝" and "停止点菜宝".
		/// </summary>
		private void ChageIcoDCB()
		{
			if(this.DCBStart.Caption=="启动点菜宝")
			{
				this.DCBStart.Glyph=global::PDAPrint.Properties.Resources.cpu_stop ;
				this.DCBStart.Caption="停止点菜宝";
			}
			else
			{
				this.DCBStart.Glyph=global::PDAPrint.Properties.Resources.cpu_run ;
				this.DCBStart.Caption="启动点菜宝";
			}
		}
		/// <summary>
		/// Both ini paths are written to WX\TXT\ before either branch runs. Start kills any running
		/// wx, then launches wx.exe with this form's handle as a decimal string argument and C:\ as
		/// working directory; Wx_Handle stays 0 until wx sends its first WM_H. If the executable
		/// cannot be started the method returns before the caption is toggled.
		/// </summary>
		private void DCBStart_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			dcfilepathIniHelper.WriteString("Menu","Path",Application.StartupPath+@"\WX\TXT\") ;
			dcfilepathIniHelper.WriteString("Menu","WPath",Application.StartupPath+@"\WX\TXT\") ;
			if (DCBStart.Caption == "启动点菜宝")
			{
				KillWM();
				ProcessStartInfo info = new ProcessStartInfo();
				info.FileName = System.Windows.Forms.Application.StartupPath+ @"\WX\wx.exe";
				info.Arguments = this.Handle.ToString();
				info.WorkingDirectory = "C:\\";
				try
				{
					System.Diagnostics.Process.Start(info);
				}
				catch(System.ComponentModel.Win32Exception ex)
				{
					System.Windows.Forms.MessageBox.Show("系统找不到指定的程序文件。" + ex.Message);
					return;
				}			 
			}
			else
			{
                // Stopping when wx never announced itself only toggles the caption; otherwise wx
                // is told to close, killed, and Wx_Handle is reset so the next WM_H is treated as
                // a new announcement.
                if (this.Wx_Handle > 0)
                {
                    SendMessage(Wx_Handle, WM_H, WM_CLOSE, WM_CLOSE);
                    KillWM();
                    this.DCBStatus.Text = "点菜宝退出成功。";
                    this.Wx_Handle = 0;
                }
			}
			ChageIcoDCB();
		}

		private void PDAMonitor_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{

		}

		/// <summary>
		/// Rewrites the four wx data files from fresh database reads. StockTable and the other
		/// lookup tables used by the request handlers are not reloaded here.
		/// </summary>
		private void TongbuBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			SyncStock();
			SyncStockClass();
			SyncMessage();
			SyncDeleteMessage();
			DevComponents.DotNetBar.MessageBoxEx.Show ("同步结束，请到WX外部程序内进行数据传输", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		#region 菜品数据库转换点菜宝识别码的算法
		/// <summary>
		/// 点菜宝数据库格式为 5位数字 如0001-01345 菜号以0——10为基础
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string MakeStockCodeForDCB(string code)
		{
			// Left-pads with zeros to five characters or keeps the first five, e.g. "12" gives
			// "00012" and "123456" gives "12345". LookForStockByDCBCode and SyncStock both apply
			// it after MakeStockCodeForABC, so the two stay in step.
			if (code.Length == 0)
			{
				return "00000";
			}
			else if (code.Length == 1)
			{
				return "0000" + code;
			}
			else if (code.Length == 2)
			{
				return "000" + code;
			}
			else if (code.Length == 3)
			{
				return "00" + code;
			}
			else if (code.Length == 4)
			{
				return "0" + code;
			}
			else if (code.Length == 5)
			{
				return code;
			}
			else
			{
				return code.Substring (0,5);
			}
		}
		/// <summary>
		/// 菜品类别2位方法
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string Make2CodeForDCB(string code)
		{
			// Left-pads to two characters or keeps the first two, e.g. "7" gives "07" and "123"
			// gives "12". For row positions this gives distinct codes only for 0–99.
			if (code.Length == 0)
			{
				return "00";
			}
			else if (code.Length == 1)
			{
				return "0" + code;
			}
			else if (code.Length == 2)
			{
				return "" + code;
			}
			else
			{
				return code.Substring(0,2);
			}
		}

		/// <summary>
		/// 备忘录3位制式方法
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string Make3CodeForDCB(string code)
		{
			// Left-pads to three characters or keeps the first three, e.g. "5" gives "005" and
			// "1234" gives "123". For row positions this gives distinct codes only for 0–999.
			if (code.Length == 0)
			{
				return "000";
			}
			else if (code.Length == 1)
			{
				return "00" + code;
			}
			else if (code.Length == 2)
			{
				return "0" + code;
			}
			else if (code.Length == 3)
			{
				return "" + code;
			}
			else
			{
				return code.Substring(0,3);
			}
		}

		/// <summary>
		/// 菜品代码转换方法
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string MakeStockCodeForABC(string code)
		{
			// Replaces each uppercase letter with two digits: A–J become 90–99, K–T 80–89, U–Y
			// 70–74 and Z 25; e.g. "B7" becomes "917". The inserted digits contain no letters, so
			// the order of the replacements does not change the result; lowercase letters are left
			// as they are.
			code = code.Replace("A", "90");
			code = code.Replace("B", "91");
			code = code.Replace("C", "92");
			code = code.Replace("D", "93");
			code = code.Replace("E", "94");
			code = code.Replace("F", "95");
			code = code.Replace("G", "96");
			code = code.Replace("H", "97");
			code = code.Replace("I", "98");
			code = code.Replace("J", "99");
			code = code.Replace("K", "80");
			code = code.Replace("L", "81");
			code = code.Replace("M", "82");
			code = code.Replace("N", "83");
			code = code.Replace("O", "84");
			code = code.Replace("P", "85");
			code = code.Replace("Q", "86");
			code = code.Replace("R", "87");
			code = code.Replace("S", "88");
			code = code.Replace("T", "89");
			code = code.Replace("U", "70");
			code = code.Replace("V", "71");
			code = code.Replace("W", "72");
			code = code.Replace("X", "73");
			code = code.Replace("Y", "74");
			code = code.Replace("Z", "25");
			return code;
		}

		/// <summary>
		/// 菜品类别代号转制方法
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private string MakeStockClassCodeForABC(string code)
		{
			// Removes every uppercase letter and keeps the rest, e.g. "C05" becomes "05";
			// lowercase letters are left as they are.
			code = code.Replace("A", "");
			code = code.Replace("B", "");
			code = code.Replace("C", "");
			code = code.Replace("D", "");
			code = code.Replace("E", "");
			code = code.Replace("F", "");
			code = code.Replace("G", "");
			code = code.Replace("H", "");
			code = code.Replace("I", "");
			code = code.Replace("J", "");
			code = code.Replace("K", "");
			code = code.Replace("L", "");
			code = code.Replace("M", "");
			code = code.Replace("N", "");
			code = code.Replace("O", "");
			code = code.Replace("P", "");
			code = code.Replace("Q", "");
			code = code.Replace("R", "");
			code = code.Replace("S", "");
			code = code.Replace("T", "");
			code = code.Replace("U", "");
			code = code.Replace("V", "");
			code = code.Replace("W", "");
			code = code.Replace("X", "");
			code = code.Replace("Y", "");
			code = code.Replace("Z", "");
			return code;
		}
		#endregion
		#region 菜品库同步方法
		/// <summary>
		/// Writes one fixed-layout line per dish to 菜品表.txt: five-digit dish code, two-digit class
		/// code, name padded to 20, price in "0.00" format right-aligned to 9 (28.5 becomes
		/// "28.50"), unit padded to 4, a space, the unit again, a fixed filler, and the upper-cased
		/// pinyin padded to 10.
		/// </summary>
		private void SyncStock()
		{
			DataTable dt = ClassFactory.StockListHelper.GetList().Tables[0];
			DataTable dtClass=ClassFactory.StockClseeListHelper.GetList().Tables[0];
			if (dt != null)
			{
				string[] strarray = new string[dt.Rows.Count];
				int i = 0;
				foreach (DataRow dr in dt.Rows)
				{
                    string stockCodeDp = "";
					string stockName = "";
					string stockPrice="";
					string stockUnit="";
					// The "-99" default selects no class row in the usual case, so a dish without
					// a class gets class code "00".
					string stockClassID="-99";
					string Pinyin="";
					string PClassCode="00";
					
					if(dr["Stock_Code"]!=null && dr["Stock_Code"].ToString ()!="" )
						stockCodeDp=dr["Stock_Code"].ToString ();
					if(dr["Stock_Name"]!=null && dr["Stock_Name"].ToString ()!="" )
						stockName=dr["Stock_Name"].ToString ();
					if(dr["Stock_SalePrice"]!=null && dr["Stock_SalePrice"].ToString ()!="" )
						stockPrice=((double)dr["Stock_SalePrice"]).ToString ("0.00");
					if(dr["Stock_Unit"]!=null && dr["Stock_Unit"].ToString ()!="" )
						stockUnit=dr["Stock_Unit"].ToString ();
					if(dr["Stock_StockClassID"]!=null && dr["Stock_StockClassID"].ToString ()!="" )
						stockClassID=dr["Stock_StockClassID"].ToString ();
					if(dr["Stock_Pinyin"]!=null && dr["Stock_Pinyin"].ToString ()!="" )
						Pinyin=dr["Stock_Pinyin"].ToString ();
					// The class id is put into the filter unquoted, so it is compared as a number.
					if(dtClass!=null&&dtClass.Select ("StockClass_ID="+stockClassID).Length>0)
					{
						DataRow drtem=dtClass.Select ("StockClass_ID="+stockClassID)[0];
						if(drtem["StockClass_Code"]!=null && drtem["StockClass_Code"].ToString ()!="" )
							PClassCode=drtem["StockClass_Code"].ToString ();
					}

					//5位菜号转换
					stockCodeDp=MakeStockCodeForABC (stockCodeDp);
					stockCodeDp=MakeStockCodeForDCB (stockCodeDp);

					//2为类别号转换
					PClassCode=MakeStockClassCodeForABC(PClassCode);
					PClassCode=Make2CodeForDCB(PClassCode);

					//菜品名转换20位
					stockName=Outils.MakePrintStr (stockName,20,"left");
					stockPrice=Outils.MakePrintStr (stockPrice,9,"right");
					stockUnit=Outils.MakePrintStr (stockUnit,4,"left");
					Pinyin=Outils.MakePrintStr (Pinyin.ToUpper (),10,"left");
						strarray[i] =stockCodeDp+PClassCode+stockName+stockPrice+stockUnit+" "
							+stockUnit+"  0                                             "+Pinyin;
					i++;
				}
				TxtTooler.WriteToTxtFile(Application.StartupPath + @"\WX\TXT\菜品表.txt", strarray);
			}
		}

		//同步菜品分类方法
		private void SyncStockClass()
		{
			// Writes one line per dish class to 菜品类别表.txt: the class code with its letters removed
			// and cut or padded to two digits, then the name padded to 10. Codes that differ only
			// in letters become the same two digits.
			DataTable dtClass=ClassFactory.StockClseeListHelper.GetList().Tables[0];
			if (dtClass != null)
			{
				string[] strarray1 = new string[dtClass.Rows.Count];
				int n = 0;
				foreach (DataRow dr in dtClass.Rows)
				{
					string deptCodeDp="";
					string deptNameDp="";

					if(dr["StockClass_Code"]!=null && dr["StockClass_Code"].ToString ()!="" )
						deptCodeDp=dr["StockClass_Code"].ToString ();
					if(dr["StockClass_Name"]!=null && dr["StockClass_Name"].ToString ()!="" )
						deptNameDp=dr["StockClass_Name"].ToString ();

					//2为类别号转换
					deptCodeDp=MakeStockClassCodeForABC(deptCodeDp);
					deptCodeDp=Make2CodeForDCB(deptCodeDp);

					//名转换10位
					deptNameDp=Outils.MakePrintStr (deptNameDp,10,"left");

					strarray1[n] =deptCodeDp+deptNameDp;
					n++;
				}
				TxtTooler.WriteToTxtFile(Application.StartupPath + @"\WX\TXT\菜品类别表.txt", strarray1);
			}
		}
		//同步客户要求：
		private void SyncMessage()
		{
			// Writes one line per customer request to 客户要求表.txt; the code is the row position as
			// three digits (first row "000"), which is the number FindMessageByDCBCode reads back.
			DataTable dt=ClassFactory.MessageListHelper.GetList().Tables[0];
			if (dt != null)
			{
				string[] strarray2 = new string[dt.Rows.Count];
				int n = 0;
				foreach (DataRow dr in dt.Rows)
				{
					string codeDp="";
					string nameDp="";

					if(dr["Message_Msg"]!=null && dr["Message_Msg"].ToString ()!="" )
						nameDp=dr["Message_Msg"].ToString ();
					codeDp=n.ToString();
					//3位编号转换
					codeDp=Make3CodeForDCB(codeDp);
					//名转换20位
					nameDp=Outils.MakePrintStr (nameDp,20,"left");

					strarray2[n] =codeDp+nameDp;
					n++;
				}
				TxtTooler.WriteToTxtFile(Application.StartupPath + @"\WX\TXT\客户要求表.txt", strarray2);
			}
		}
		//同步退菜理由
		private void SyncDeleteMessage()
		{
			// Writes one line per return reason to 退菜理由表.txt; the code is the row position as two
			// digits (first row "00"), which is the number FindDelMsgByDCBCode reads back.
			DataTable dt=ClassFactory.DeleteNoteHelper.GetList().Tables[0];
			if (dt != null)
			{
				string[] strarray3 = new string[dt.Rows.Count];
				int n = 0;
				foreach (DataRow dr in dt.Rows)
				{
					string codeDp="";
					string nameDp="";

					if(dr["DeleteNote_Text"]!=null && dr["DeleteNote_Text"].ToString ()!="" )
						nameDp=dr["DeleteNote_Text"].ToString ();
					codeDp=n.ToString();
					//2位编号转换
					codeDp=Make2CodeForDCB(codeDp);
					//名转换20位
					nameDp=Outils.MakePrintStr (nameDp,20,"left");

					strarray3[n] =codeDp+nameDp;
					n++;
				}
				TxtTooler.WriteToTxtFile(Application.StartupPath + @"\WX\TXT\退菜理由表.txt", strarray3);
			}
		}
		#endregion

		/// <summary>
		/// Disposes the designer's container, which owns the timer, bar manager and tray icon
		/// created with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The timer gets no Interval here, so it runs at the Windows Forms
		/// default, and it stays disabled until PDAMonitor_Load. ControlBox is off, so the bar's
		/// Close and tray buttons are the only ways to close or hide the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDAMonitor));
			this.PrintTime = new System.Windows.Forms.Timer(this.components);
			this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
			this.bar2 = new DevExpress.XtraBars.Bar();
			this.MiniMamBtn = new DevExpress.XtraBars.BarLargeButtonItem();
			this.TongbuBtn = new DevExpress.XtraBars.BarLargeButtonItem();
			this.DCBStart = new DevExpress.XtraBars.BarLargeButtonItem();
			this.CloseBtn = new DevExpress.XtraBars.BarLargeButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.StatusText = new System.Windows.Forms.Label();
			this.PrintTimesLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.UserText = new System.Windows.Forms.Label();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.DCBStatus = new DevExpress.XtraEditors.LabelControl();
			this.label4 = new System.Windows.Forms.Label();
			this.DCBMsg = new DevExpress.XtraEditors.MemoEdit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DCBMsg.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// PrintTime
			// 
			this.PrintTime.Tick += new System.EventHandler(this.PrintTime_Tick);
			// 
			// barManager1
			// 
			this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
			this.bar2});
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
			this.MiniMamBtn,
			this.CloseBtn,
			this.DCBStart,
			this.TongbuBtn});
			this.barManager1.MainMenu = this.bar2;
			this.barManager1.MaxItemId = 5;
			// 
			// bar2
			// 
			this.bar2.BarName = "Main menu";
			this.bar2.DockCol = 0;
			this.bar2.DockRow = 0;
			this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar2.FloatLocation = new System.Drawing.Point(243, 760);
			this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.MiniMamBtn, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
			new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.TongbuBtn, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
			new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.DCBStart, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
			new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.CloseBtn, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
			this.bar2.OptionsBar.MultiLine = true;
			this.bar2.OptionsBar.UseWholeRow = true;
			this.bar2.Text = "Main menu";
			// 
			// MiniMamBtn
			// 
			this.MiniMamBtn.Caption = "最小化到托盘";
			this.MiniMamBtn.Glyph = global::PDAPrint.Properties.Resources.comment;
			this.MiniMamBtn.Id = 0;
			this.MiniMamBtn.Name = "MiniMamBtn";
			this.MiniMamBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.MiniMamBtn_ItemClick);
			// 
			// TongbuBtn
			// 
			this.TongbuBtn.Caption = "同步点菜宝数据";
			this.TongbuBtn.Glyph = global::PDAPrint.Properties.Resources.diancaibaotouming;
			this.TongbuBtn.Id = 4;
			this.TongbuBtn.Name = "TongbuBtn";
			this.TongbuBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.TongbuBtn_ItemClick);
			// 
			// DCBStart
			// 
			this.DCBStart.Caption = "启动点菜宝";
			this.DCBStart.Glyph = global::PDAPrint.Properties.Resources.cpu_run;
			this.DCBStart.Id = 3;
			this.DCBStart.Name = "DCBStart";
			this.DCBStart.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DCBStart_ItemClick);
			// 
			// CloseBtn
			// 
			this.CloseBtn.Caption = "关闭";
			this.CloseBtn.Glyph = global::PDAPrint.Properties.Resources.delete;
			this.CloseBtn.Id = 1;
			this.CloseBtn.Name = "CloseBtn";
			this.CloseBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CloseBtn_ItemClick);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(7, 104);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(94, 19);
			this.label1.TabIndex = 4;
			this.label1.Text = "打印文档：";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(7, 131);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 19);
			this.label2.TabIndex = 5;
			this.label2.Text = "打印文件总数：";
			// 
			// StatusText
			// 
			this.StatusText.AutoSize = true;
			this.StatusText.BackColor = System.Drawing.Color.Transparent;
			this.StatusText.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.StatusText.ForeColor = System.Drawing.Color.Red;
			this.StatusText.Location = new System.Drawing.Point(154, 108);
			this.StatusText.Name = "StatusText";
			this.StatusText.Size = new System.Drawing.Size(85, 14);
			this.StatusText.TabIndex = 6;
			this.StatusText.Text = "没有发现文档";
			// 
			// PrintTimesLabel
			// 
			this.PrintTimesLabel.AutoSize = true;
			this.PrintTimesLabel.BackColor = System.Drawing.Color.Transparent;
			this.PrintTimesLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.PrintTimesLabel.Location = new System.Drawing.Point(154, 131);
			this.PrintTimesLabel.Name = "PrintTimesLabel";
			this.PrintTimesLabel.Size = new System.Drawing.Size(19, 19);
			this.PrintTimesLabel.TabIndex = 7;
			this.PrintTimesLabel.Text = "0";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(7, 157);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 19);
			this.label3.TabIndex = 8;
			this.label3.Text = "发送打印用户：";
			// 
			// UserText
			// 
			this.UserText.AutoSize = true;
			this.UserText.BackColor = System.Drawing.Color.Transparent;
			this.UserText.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.UserText.Location = new System.Drawing.Point(151, 154);
			this.UserText.Name = "UserText";
			this.UserText.Size = new System.Drawing.Size(26, 19);
			this.UserText.TabIndex = 9;
			this.UserText.Text = "无";
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "notifyIcon1";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
			// 
			// DCBStatus
			// 
			this.DCBStatus.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.DCBStatus.Appearance.Options.UseFont = true;
			this.DCBStatus.Location = new System.Drawing.Point(154, 182);
			this.DCBStatus.Name = "DCBStatus";
			this.DCBStatus.Size = new System.Drawing.Size(119, 19);
			this.DCBStatus.TabIndex = 10;
			this.DCBStatus.Text = "没有发现点菜宝";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(7, 182);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(111, 19);
			this.label4.TabIndex = 11;
			this.label4.Text = "点菜宝信息：";
			// 
			// DCBMsg
			// 
			this.DCBMsg.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.DCBMsg.Location = new System.Drawing.Point(0, 207);
			this.DCBMsg.MenuManager = this.barManager1;
			this.DCBMsg.Name = "DCBMsg";
			this.DCBMsg.Size = new System.Drawing.Size(401, 146);
			this.DCBMsg.TabIndex = 12;
			// 
			// PDAMonitor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(401, 353);
			this.ControlBox = false;
			this.Controls.Add(this.DCBMsg);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.DCBStatus);
			this.Controls.Add(this.UserText);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.PrintTimesLabel);
			this.Controls.Add(this.StatusText);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PDAMonitor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PDA 点菜宝 打印 通用服务器";
			this.Load += new System.EventHandler(this.PDAMonitor_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PDAMonitor_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DCBMsg.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
