/*
 * Lists each distinct HatchStyle value in an owner-drawn ListBox, painting a swatch in the fore
 * and back colors fixed at construction beside the style's name. The HatchStyle property reads and
 * writes the selection, and every selection change, whether by mouse, keys or the setter, reaches
 * HatchStyleChanged subscribers. Closing goes through IWFES, which a property editor must set for
 * a click or Enter to end the drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Zaldevel
{
    public class MWHatchStyleEventArgs : EventArgs
    {
        public HatchStyle NewHatchStyle { get; }
        public MWHatchStyleEventArgs(HatchStyle newHatchStyle) { NewHatchStyle = newHatchStyle; }
    }

    /// <summary>
    /// Drop-down list of every hatch style, each drawn as a swatch; moving through the list raises
    /// HatchStyleChanged, and a click or Enter closes the drop-down.
    /// </summary>
    public class EditorHatchStyleUI : ListBox
    {
        public delegate void MWHatchStyleEventHandler(object sender, MWHatchStyleEventArgs e);
        public event MWHatchStyleEventHandler HatchStyleChanged;
        public IWindowsFormsEditorService IWFES { get; set; }
        public ITypeDescriptorContext ITDC { get; set; }
        private readonly Color mForeColor;
        private readonly Color mBackColor;

        public EditorHatchStyleUI(HatchStyle hatchStyle, Color foreColor, Color backColor)
        {
            mForeColor = foreColor;
            mBackColor = backColor;
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = 18;
            Height = 18 * 12;
            // Several HatchStyle names share a value (Min and Horizontal are both 0), so GetValues
            // yields repeats; the Contains test adds each value only once.
            foreach (HatchStyle style in Enum.GetValues(typeof(HatchStyle)))
                if (!Items.Contains(style)) Items.Add(style);
            // This runs before anyone can subscribe, so this first selection raises
            // HatchStyleChanged with no handler attached.
            HatchStyle = hatchStyle;
        }

        public HatchStyle HatchStyle
        {
            // With nothing selected the getter returns HatchStyle.Min, which is the same value as
            // Horizontal.
            get => SelectedItem is HatchStyle ? (HatchStyle)SelectedItem : HatchStyle.Min;
            set => SelectedItem = value;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            HatchStyleChanged?.Invoke(this, new MWHatchStyleEventArgs(HatchStyle));
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Guards against the -1 index a ListBox can pass to OnDrawItem, which has no item to
            // cast.
            if (e.Index < 0) return;
            e.DrawBackground();
            HatchStyle style = (HatchStyle)Items[e.Index];
            // With ItemHeight 18 the swatch is 40 by 14 pixels, inset 2 from the item's edge, and
            // the name is drawn 4 pixels past it, at X + 46.
            Rectangle swatch = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 40, e.Bounds.Height - 4);
            using (HatchBrush brush = new HatchBrush(style, mForeColor, mBackColor))
                e.Graphics.FillRectangle(brush, swatch);
            e.Graphics.DrawRectangle(Pens.Gray, swatch);
            TextRenderer.DrawText(e.Graphics, style.ToString(), e.Font, new Point(swatch.Right + 4, e.Bounds.Y + 2), e.ForeColor);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            IWFES?.CloseDropDown();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter) IWFES?.CloseDropDown();
        }
    }
}
