// Stand-in for the DevExpress.XtraEditors controls that the programs use (DevExpress is not served by any
// registry). Each type is the plain Windows Forms control it stands for, with only the members called.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Keeps the client size the designer sets, as Windows does when the border style is set after it
    /// (Mono keeps the outer size instead, and the docked controls then cover the labels).
    /// </summary>
    public class XtraForm : Form
    {
        private Size designedClientSize;

        protected override void SetClientSizeCore(int x, int y)
        {
            base.SetClientSizeCore(x, y);
            designedClientSize = new Size(x, y);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (ClientSize != designedClientSize && !designedClientSize.IsEmpty)
                ClientSize = designedClientSize;
            base.OnLoad(e);
        }
    }

    public class SimpleButton : Button
    {
    }

    public class TextEdit : TextBox
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; private set; }
    }

    public class MemoEdit : TextBox
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
            Properties = new RepositoryItemMemoEdit();
        }

        public RepositoryItemMemoEdit Properties { get; private set; }

        public object MenuManager { get; set; }
    }

    /// <summary>
    /// Raises Click before the box changes, so a handler reads the state from before the click; a
    /// value the handler sets during Click stands.
    /// </summary>
    public class CheckEdit : CheckBox
    {
        private bool setInClick;

        public CheckEdit()
        {
            AutoCheck = false;
        }

        public new bool Checked
        {
            get { return base.Checked; }
            set { setInClick = true; base.Checked = value; }
        }

        protected override void OnClick(EventArgs e)
        {
            setInClick = false;
            base.OnClick(e);
            if (!setInClick)
                base.Checked = !base.Checked;
        }
    }

    public class TimeEdit
    {
    }

    public class PanelControl
    {
    }

    public class ListBoxControl
    {
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemMemoEdit : ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        private readonly Control owner;

        public AppearanceObject(Control owner)
        {
            this.owner = owner;
            Options = new AppearanceOptions();
        }

        public System.Drawing.Font Font
        {
            get { return owner.Font; }
            set { owner.Font = value; }
        }

        public AppearanceOptions Options { get; private set; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }
}

namespace DevExpress.LookAndFeel
{
    public class DefaultLookAndFeel
    {
    }
}
