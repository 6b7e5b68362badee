/*
 * Holds the control fields for a DevExpress form that shows database status with start, stop and
 * test buttons. It also holds settings for local, intranet and multi-shop modes, with upload and
 * download schedules driven by timers, a message list, progress bars and two FTP client
 * references. Settings are read from and written to an ini file through one helper instance, and a
 * flag keeps two downloads from overlapping. The class is partial, so the handlers that read these
 * fields and the code that builds and places the controls sit in the other part; only disposal is
 * written here.
 */
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using MySql.Data.MySqlClient;
using System.ServiceProcess;

namespace DBManger
{
    public partial class DbMangerForm : XtraForm
    {
        /// <summary>
        /// The status picture and the two labels beside it are plain WinForms controls, not
        /// DevExpress editors, so they take the standard Label and PictureBox properties rather
        /// than the DevExpress appearance settings.
        /// </summary>
        private PictureBox DBStatus;
        private Label label1;
        private Label DBStatusText;
        /// <summary>
        /// With System.Windows.Forms imported and no other Timer namespace in scope, this is the
        /// WinForms Timer, whose Tick runs on the UI thread, so its handler can touch the controls
        /// directly but blocks the form while it runs.
        /// </summary>
        private Timer DbTimer;
        /// <summary>
        /// The tray icon stays visible until it is hidden or disposed, so it should be released
        /// along with the form.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        /// <summary>
        /// In a DevExpress LayoutControl each hosted control is wrapped in a LayoutControlItem, and
        /// EmptySpaceItem entries only fill gaps, so most of the layoutControlItem and
        /// emptySpaceItem fields below position controls and carry no data.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.SimpleButton StartBtn;
        private DevExpress.XtraEditors.SimpleButton StopBtn;
        private DevExpress.XtraEditors.SimpleButton simpleButton5;
        private DevExpress.XtraEditors.SimpleButton simpleButton3;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton ASBtn;
        private DevExpress.XtraEditors.SimpleButton ADBtn;
        private DevExpress.XtraEditors.MemoEdit AutoRunText;
        /// <summary>
        /// The DefaultLookAndFeel component sets the default skin used by DevExpress controls that
        /// do not set their own.
        /// </summary>
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel;
        /// <summary>
        /// The tabbed group switches between the local and intranet parameter pages, which are the
        /// LocalPage and IntranetPage groups declared below.
        /// </summary>
        private DevExpress.XtraLayout.TabbedControlGroup ParaTab;
        private DevExpress.XtraLayout.LayoutControlGroup LocalPage;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlGroup IntranetPage;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        /// <summary>
        /// IP address text for intranet mode, paired with the IsIntranet check box and the TestBtn
        /// button declared below.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit IpText;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.CheckEdit IsIntranet;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem14;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem15;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton TestBtn;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem16;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem17;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private Label NetStatusText;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem18;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        /// <summary>
        /// The multi-shop check box, server, shop name and shop code fields make up the multi-shop
        /// settings, which SaveMutlShopBtn is placed beside.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit IsMultiShop;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem19;
        private DevExpress.XtraEditors.TextEdit ShopServerText;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem20;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem21;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem22;
        private DevExpress.XtraEditors.TextEdit ShopNameText;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem23;
        private DevExpress.XtraEditors.SimpleButton SaveMutlShopBtn;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem24;
        private DevExpress.XtraEditors.TextEdit ShopCodeText;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem25;
        /// <summary>
        /// This second tab group holds the upload page and the operator page, separate from ParaTab
        /// above.
        /// </summary>
        private DevExpress.XtraLayout.TabbedControlGroup MutlParamTab;
        private DevExpress.XtraLayout.LayoutControlGroup UpLoadPage;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.CheckEdit UpCartMoneyCK;
        private DevExpress.XtraEditors.CheckEdit UpTicketListCK;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem26;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem27;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem28;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem29;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem10;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup6;
        private DevExpress.XtraEditors.LabelControl labelControl9;
        /// <summary>
        /// A DevExpress LabelControl that shows the time left before the next upload; DownTimeLeft
        /// plays the same part for downloads.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl UpTimeLeft;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem36;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem37;
        private DevExpress.XtraEditors.SimpleButton TestConnaction;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem38;
        private DevExpress.XtraEditors.SimpleButton ManuelUpLoadBtn;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem39;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem11;
        /// <summary>
        /// These radio buttons are WinForms controls, unlike the surrounding DevExpress editors, so
        /// they are read through Checked rather than an EditValue.
        /// </summary>
        private System.Windows.Forms.RadioButton DownUseHourRD;
        private DevExpress.XtraEditors.LabelControl labelControl12;
        private DevExpress.XtraEditors.CheckEdit DownBaseDateCK;
        private DevExpress.XtraEditors.LabelControl labelControl11;
        private DevExpress.XtraEditors.CheckEdit DownCartCK;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem41;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem42;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem12;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem43;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem44;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem13;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem45;
        private Label label3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem46;
        private DevExpress.XtraEditors.TextEdit DownHourText;
        /// <summary>
        /// DevExpress TimeEdit holds a time-of-day value, while DownHourText is a plain text box,
        /// so a number read from it has to be parsed and checked before use.
        /// </summary>
        private DevExpress.XtraEditors.TimeEdit DownTimeText;
        private DevExpress.XtraEditors.LabelControl labelControl13;
        private System.Windows.Forms.RadioButton DownUseTimeRD;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem47;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem48;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem49;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem50;
        private DevExpress.XtraEditors.LabelControl labelControl14;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem53;
        private DevExpress.XtraEditors.SimpleButton ManuelDownload;
        private DevExpress.XtraEditors.LabelControl labelControl15;
        private DevExpress.XtraEditors.LabelControl DownTimeLeft;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem40;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem51;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem52;
        private DevExpress.XtraLayout.LayoutControlGroup OpratorPage;
        private DevExpress.XtraEditors.LabelControl labelControl17;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem55;
        /// <summary>
        /// Upload and download each have their own WinForms timer, so the two schedules tick
        /// independently of each other and of DbTimer.
        /// </summary>
        private Timer UpLoadTime;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup8;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup9;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl18;
        private DevExpress.XtraEditors.LabelControl labelControl16;
        private DevExpress.XtraEditors.TimeEdit UpTimeText;
        private Label label2;
        /// <summary>
        /// Upload schedule choice between a fixed time in UpTimeText and an hour count in
        /// UpHourText, matching the download pair declared above.
        /// </summary>
        private System.Windows.Forms.RadioButton UseTimeGD;
        private System.Windows.Forms.RadioButton UseHourRD;
        private DevExpress.XtraEditors.LabelControl labelControl8;
        private DevExpress.XtraEditors.TextEdit UpHourText;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem30;
        private Timer DownLoadTime;
        /// <summary>
        /// The message list has five column headers, columnHeader7 through columnHeader11, so each
        /// added item needs its subitems in that column order.
        /// </summary>
        private System.Windows.Forms.ListView lstMessages;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem31;
        /// <summary>
        /// Each of the two progress bars is paired with a status label, StatusText and StatusText2,
        /// inside its own layout item.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBar1;
        private DevExpress.XtraLayout.LayoutControlItem StatusMessageText;
        private DevExpress.XtraEditors.LabelControl labelControl10;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem33;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem14;
        private DevExpress.XtraEditors.LabelControl StatusText;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem35;
        private DevExpress.XtraEditors.LabelControl StatusText2;
        private System.Windows.Forms.ProgressBar progressBar2;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup10;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem34;
        private DevExpress.XtraLayout.LayoutControlItem StatusMessageText2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem15;
        /// <summary>
        /// A DevExpress list box of IP entries, a control distinct from the single IpText field.
        /// </summary>
        private DevExpress.XtraEditors.ListBoxControl IPListBox;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem32;
        private DevExpress.XtraEditors.LabelControl labelControl19;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem54;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem16;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem17;
        /// <summary>
        /// Two separate FTPclient references, one named for downloads; both are public and start
        /// unassigned, so any code that uses them must set them first.
        /// </summary>
        public FTPclient FtpClient;
        public FTPclient FtpDownLoad;
        /// <summary>
        /// The program's settings: [Mysql] Host, User and Pwd, and the last export time.
        /// </summary>
        private CoreLib.IniHelper iniHelper = new CoreLib.IniHelper("config.ini", 0);
        /// <summary>
        /// Set while a download runs, so that a second one does not start.
        /// </summary>
        private bool DownHappened = false;
        /// <summary>
        /// Public and null until assigned, so a reader has to test it for null before touching its
        /// subitems.
        /// </summary>
        public ListViewItem Message = null;
        /// <summary>
        /// Both file name fields start as empty strings rather than null.
        /// </summary>
        public string FileName = "";
        public string DownFile = "";

        /// <summary>
        /// Container for designer-created components that need disposal; it stays null if none were
        /// added, which is why Dispose checks it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Standard dispose pattern: disposing is true when called through Dispose and false from a
        /// finalizer, where managed objects must not be touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only on an explicit dispose with a container present are the held components
            // released; with disposing false this step is skipped.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call comes last so the form's own handle and child controls are released
            // after the container's components.
            base.Dispose(disposing);
        }

    }
}
