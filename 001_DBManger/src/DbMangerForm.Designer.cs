using System.Windows.Forms;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace DBManger
{
    public partial class DbMangerForm : DevExpress.XtraEditors.XtraForm
    {
        private DevExpress.XtraEditors.CheckEdit IsMultiShop;
        private DevExpress.XtraEditors.TextEdit ShopServerText;
        private DevExpress.XtraEditors.TextEdit ShopNameText;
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
                    ShopServerText.Focus();
                    return;
                }
            }
}
    }
}
