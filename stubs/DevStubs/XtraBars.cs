// Stand-in for the DevExpress.XtraBars tool bar that PDAMonitor uses (DevExpress is not served by any
// registry). BarManager shows its main bar's items on its Form as a ToolStrip: each item is a button
// with its Caption and Glyph, and a click raises the item's ItemClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { Top }

    public enum BarLinkUserDefines { PaintStyle }

    public enum BarItemPaintStyle { CaptionGlyph }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// Empty in this stub, whereas DevExpress's ItemClickEventArgs carries the clicked Item and
    /// Link.
    /// </summary>
    public class ItemClickEventArgs : EventArgs
    {
    }

    public class BarItem
    {
        internal readonly ToolStripButton Button = new ToolStripButton();

        public BarItem()
        {
            Button.Click += delegate
            {
                if (ItemClick != null)
                    ItemClick(this, new ItemClickEventArgs());
            };
        }

        public event ItemClickEventHandler ItemClick;

        public string Caption
        {
            get { return Button.Text; }
            set { Button.Text = value; }
        }

        public Image Glyph
        {
            get { return Button.Image; }
            set { Button.Image = value; }
        }

        public string Name
        {
            get { return Button.Name; }
            set { Button.Name = value; }
        }

        public int Id { get; set; }
    }

    public class BarLargeButtonItem : BarItem
    {
    }

    public class BarDockControl : Control
    {
    }

    public class LinkPersistInfo
    {
        /// <summary>
        /// Ignores both style arguments, which DevExpress stores on the link.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle)
        {
            Item = item;
        }

        public BarItem Item { get; private set; }
    }

    public class BarOptions
    {
        public bool MultiLine { get; set; }

        public bool UseWholeRow { get; set; }
    }

    public class Bar
    {
        public Bar()
        {
            LinksPersistInfo = new List<LinkPersistInfo>();
            OptionsBar = new BarOptions();
        }

        public string BarName { get; set; }

        public string Text { get; set; }

        public int DockCol { get; set; }

        public int DockRow { get; set; }

        public BarDockStyle DockStyle { get; set; }

        public Point FloatLocation { get; set; }

        public List<LinkPersistInfo> LinksPersistInfo { get; private set; }

        public BarOptions OptionsBar { get; private set; }
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container)
        {
            container.Add(this);
            Bars = new List<Bar>();
            DockControls = new List<BarDockControl>();
            Items = new List<BarItem>();
        }

        public List<Bar> Bars { get; private set; }

        public List<BarDockControl> DockControls { get; private set; }

        public List<BarItem> Items { get; private set; }

        public Form Form { get; set; }

        public Bar MainMenu { get; set; }

        public int MaxItemId { get; set; }

        /// <summary>
        /// Empty here, whereas DevExpress defers layout until EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// Builds one top ToolStrip from MainMenu alone, whereas DevExpress docks every bar in
        /// Bars; UseWholeRow is ignored here.
        /// </summary>
        public void EndInit()
        {
            ToolStrip strip = new ToolStrip();
            strip.Dock = DockStyle.Top;
            if (MainMenu.OptionsBar.MultiLine)
                strip.LayoutStyle = ToolStripLayoutStyle.Flow;
            foreach (LinkPersistInfo link in MainMenu.LinksPersistInfo)
                strip.Items.Add(link.Item.Button);
            Form.Controls.Add(strip);
        }
    }
}
