/*
 * Provides a drop-down property-grid editor for HatchStyle values and draws a hatch swatch beside
 * the value. When a context with an instance and a service provider are supplied, EditValue opens
 * an EditorHatchStyleUI in the editor service's drop-down. The control's HatchStyleChanged event
 * routes each change through ValueChanged, which writes it to the property descriptor and instance
 * stored on this editor. After the drop-down closes, the control's HatchStyle is returned as the
 * final value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms; 

using System.Windows.Forms.Design;

namespace Zaldevel
{
    public class EditorHatchStyle : UITypeEditor
    {
        /// <summary>
        /// Descriptor and instance are recorded in EditValue only when the incoming value is a
        /// HatchStyle; until both are set, ValueChanged writes nothing.
        /// </summary>
        private PropertyDescriptor pd = null;
        private object oInstance = null;
        private IWindowsFormsEditorService iwfes = null;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext itdc)
        {
            // A drop-down is offered only when an object instance is being edited; without one the
            // base editor's style applies.
            if (itdc != null)
            {
                if (null != itdc.Instance)
                {
                    return UITypeEditorEditStyle.DropDown;
                }
            }
            return base.GetEditStyle(itdc);
        }

        public override object EditValue(ITypeDescriptorContext itdc, IServiceProvider isp, object value)
        {
            if ((itdc != null) && (itdc.Instance != null) && (isp != null))
            {
                iwfes = (IWindowsFormsEditorService)isp.GetService(typeof(IWindowsFormsEditorService));
                if (iwfes != null)
                {
                    HatchStyle oPopUp = HatchStyle.Weave;
                    if (value is HatchStyle)
                    {
                        oPopUp = (HatchStyle)itdc.PropertyDescriptor.GetValue(itdc.Instance);
                        pd = itdc.PropertyDescriptor;
                        oInstance = itdc.Instance;
                    }
                    EditorHatchStyleUI comp = new EditorHatchStyleUI(HatchStyle.Trellis, Color.White, Color.Black);
                    comp.IWFES = iwfes;
                    comp.ITDC = itdc;
                    comp.HatchStyle = (HatchStyle)value;
                    // Subscribing before the drop-down opens lets each choice reach the edited
                    // object immediately through ValueChanged, not only when the editor returns.
                    comp.HatchStyleChanged += new EditorHatchStyleUI.MWHatchStyleEventHandler(ValueChanged);
    
                    // DropDownControl blocks until the drop-down closes, so the HatchStyle read on
                    // the next line is the user's last choice.
                    iwfes.DropDownControl(comp);
                    value = comp.HatchStyle;
                    comp.Dispose();
                }
            }
            return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext itdc)
        {
            return true;
        }

        public override void PaintValue(System.Drawing.Design.PaintValueEventArgs e)
        {
            // The graphics state is saved and restored around the fill so that brush drawing
            // leaves the caller's Graphics as it was.
            System.Drawing.Drawing2D.GraphicsState currentState = e.Graphics.Save();
            using (HatchBrush brush = new HatchBrush((HatchStyle)e.Value, Color.Black, Color.White))
                e.Graphics.FillRectangle(brush, e.Bounds);
            e.Graphics.Restore(currentState);
            base.PaintValue(e);
        }
        private void ValueChanged(object sender, MWHatchStyleEventArgs e)
        {
            if ((pd != null) && (oInstance != null))
            {
                pd.SetValue(oInstance, e.NewHatchStyle);
            }
        }
    }
}
