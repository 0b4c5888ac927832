using System;
using System.Linq;
using System.Windows.Forms;

namespace Zaldevel
{
    /// <summary>
    /// Finds child windows of the host's windows.
    /// </summary>
    public class WindowsHandle
    {
        /// <summary>
        /// The first window under parent (depth first) whose class or name is className, else
        /// IntPtr.Zero.
        /// </summary>
        public static IntPtr EnumAllWindows(IntPtr parent, string className)
        {
            Control control = Find(Control.FromHandle(parent), c => c.Name == className || c.GetType().Name == className);
            return control == null ? IntPtr.Zero : control.Handle;
        }

        internal static Control Find(Control parent, Func<Control, bool> match)
        {
            if (parent == null) return null;
            foreach (Control child in parent.Controls)
            {
                if (match(child)) return child;
                Control found = Find(child, match);
                if (found != null) return found;
            }
            return null;
        }
    }

    /// <summary>
    /// Finds the host's auxiliary view windows by caption.
    /// </summary>
    public class WindowSearcher
    {
        /// <summary>
        /// The window with the given caption (and class, when one is given) among the open forms
        /// and their children, else IntPtr.Zero.
        /// </summary>
        public static IntPtr GetActiveView(string title, string className)
        {
            Func<Control, bool> match = c => c.Text == title && (string.IsNullOrEmpty(className) || c.GetType().Name == className);
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                Control found = match(form) ? form : WindowsHandle.Find(form, match);
                if (found != null) return found.Handle;
            }
            return IntPtr.Zero;
        }
    }
}
