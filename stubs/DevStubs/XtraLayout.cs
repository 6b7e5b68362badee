// Stand-in for the DevExpress.XtraLayout types that DbMangerForm declares (DevExpress is not served by any
// registry). Only LayoutControlItem is used, as a caption whose Text the form sets, so it is a Label.
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class LayoutControlItem : Label
    {
        public LayoutControlItem()
        {
            AutoSize = true;
        }
    }

    public class LayoutControl
    {
    }

    public class LayoutControlGroup
    {
    }

    public class TabbedControlGroup
    {
    }

    public class EmptySpaceItem
    {
    }
}
