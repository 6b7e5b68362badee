using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DBManger
{
    public partial class DbMangerForm : DevExpress.XtraEditors.XtraForm
    {
        public DbMangerForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.ShopServerText = new DevExpress.XtraEditors.TextEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.ShopNameText = new DevExpress.XtraEditors.TextEdit();
            this.IsMultiShop = new DevExpress.XtraEditors.CheckEdit();
            this.ManuelUpLoadBtn = new DevExpress.XtraEditors.SimpleButton();
            this.ManuelDownload = new DevExpress.XtraEditors.SimpleButton();
            this.TestConnaction = new DevExpress.XtraEditors.SimpleButton();
            this.StatusMessageText = new DevExpress.XtraLayout.LayoutControlItem();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.StatusText = new DevExpress.XtraEditors.LabelControl();
            this.StatusMessageText2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.StatusText2 = new DevExpress.XtraEditors.LabelControl();
            this.lstMessages = new System.Windows.Forms.ListView();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            this.labelControl4.Location = new System.Drawing.Point(12, 15);
            this.labelControl4.Text = "总店服务器IP：";
            this.ShopServerText.Location = new System.Drawing.Point(110, 12);
            this.ShopServerText.Size = new System.Drawing.Size(150, 21);
            this.labelControl5.Location = new System.Drawing.Point(280, 15);
            this.labelControl5.Text = "分店标志编码：";
            this.ShopNameText.Location = new System.Drawing.Point(380, 12);
            this.ShopNameText.Size = new System.Drawing.Size(120, 21);
            this.IsMultiShop.Location = new System.Drawing.Point(520, 12);
            this.IsMultiShop.Size = new System.Drawing.Size(100, 22);
            this.IsMultiShop.Text = "多店";
            this.IsMultiShop.Click += new System.EventHandler(this.IsMultiShop_Click);
            this.ManuelUpLoadBtn.Location = new System.Drawing.Point(12, 44);
            this.ManuelUpLoadBtn.Size = new System.Drawing.Size(100, 28);
            this.ManuelUpLoadBtn.Text = "手动上传";
            this.ManuelUpLoadBtn.Click += new System.EventHandler(this.ManuelUpLoadBtn_Click);
            this.ManuelDownload.Location = new System.Drawing.Point(122, 44);
            this.ManuelDownload.Size = new System.Drawing.Size(100, 28);
            this.ManuelDownload.Text = "手动下载";
            this.ManuelDownload.Click += new System.EventHandler(this.ManuelDownload_Click);
            this.TestConnaction.Location = new System.Drawing.Point(232, 44);
            this.TestConnaction.Size = new System.Drawing.Size(100, 28);
            this.TestConnaction.Text = "测试连接";
            this.TestConnaction.Click += new System.EventHandler(this.TestConnaction_Click);
            this.StatusMessageText.Location = new System.Drawing.Point(12, 86);
            this.StatusMessageText.Text = "上传";
            this.progressBar1.Location = new System.Drawing.Point(110, 84);
            this.progressBar1.Size = new System.Drawing.Size(250, 20);
            this.StatusText.Location = new System.Drawing.Point(370, 86);
            this.StatusText.Text = "未上传";
            this.StatusMessageText2.Location = new System.Drawing.Point(12, 116);
            this.StatusMessageText2.Text = "下载";
            this.progressBar2.Location = new System.Drawing.Point(110, 114);
            this.progressBar2.Size = new System.Drawing.Size(250, 20);
            this.StatusText2.Location = new System.Drawing.Point(370, 116);
            this.StatusText2.Text = "未下载";
            this.columnHeader7.Text = "时间";
            this.columnHeader7.Width = 150;
            this.columnHeader8.Text = "类型";
            this.columnHeader9.Text = "消息";
            this.columnHeader9.Width = 280;
            this.columnHeader10.Text = "代码";
            this.columnHeader11.Text = "备注";
            this.lstMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader9,
            this.columnHeader10,
            this.columnHeader11});
            this.lstMessages.Location = new System.Drawing.Point(12, 146);
            this.lstMessages.Size = new System.Drawing.Size(616, 300);
            this.lstMessages.View = System.Windows.Forms.View.Details;
            this.ClientSize = new System.Drawing.Size(640, 458);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.ShopServerText);
            this.Controls.Add(this.labelControl5);
            this.Controls.Add(this.ShopNameText);
            this.Controls.Add(this.IsMultiShop);
            this.Controls.Add(this.ManuelUpLoadBtn);
            this.Controls.Add(this.ManuelDownload);
            this.Controls.Add(this.TestConnaction);
            this.Controls.Add(this.StatusMessageText);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.StatusText);
            this.Controls.Add(this.StatusMessageText2);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.StatusText2);
            this.Controls.Add(this.lstMessages);
            this.Text = "数据库上传下载管理";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DbMangerForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void IsMultiShop_Click(object sender, System.EventArgs e)
        {
            if (!IsMultiShop.Checked)
            {
                if (ShopServerText.Text == "")
                {
                    MessageBoxEx.Show("总店服务器IP必须填写。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    IsMultiShop.Checked = false;
                    ShopServerText.Focus();
                    return;
                } 
                if (ShopServerText.Text == "127.0.0.1")
                {
                    MessageBoxEx.Show("总店服务器IP不能为127.0.0.1。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    IsMultiShop.Checked = false;
                    ShopServerText.Focus();
                    return;
                }
                if (!IPAddressCheck(ShopServerText.Text))
                {
                    MessageBoxEx.Show("总店服务器IP格式不正确，参考格式192.168.0.1 。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    IsMultiShop.Checked = false;
                    ShopServerText.Focus();
                    return;
                }
                if (ShopServerText.Text == "" || ShopNameText.Text == "")
                {
                    MessageBoxEx.Show("分店标志编码必须填写。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    IsMultiShop.Checked = false;
                    ShopNameText.Focus();
                    return;
                }
            }
}
    }
}
