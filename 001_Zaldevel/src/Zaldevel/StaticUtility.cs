using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;

namespace Zaldevel
{
    /// <summary>
    /// Process-wide helpers and the one live CloudworxHandle.
    /// </summary>
    public class StaticUtility
    {
        /// <summary>
        /// Set by the CloudworxHandle constructor.
        /// </summary>
        public static CloudworxHandle GlobalCWorxHnd;

        /// <summary>
        /// Point-cloud project file extension, with its dot.
        /// </summary>
        public const string Extension = ".rcp";

        public const string Title = "CloudWorx";

        /// <summary>
        /// The open form whose name or caption is the given one, or null.
        /// </summary>
        public static Form FindForm(string name)
        {
            return System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == name || f.Text == name);
        }

        /// <summary>
        /// Shows the "Information" form with the name and box of each selected item.
        /// </summary>
        public static void ShowObjectProperty()
        {
            Form form = FindForm(LSTR.Information);
            if (form == null)
            {
                form = new Form { Name = LSTR.Information, Text = LSTR.Information, Width = 360, Height = 240 };
                form.Controls.Add(new ListBox { Dock = DockStyle.Fill });
                form.Show();
            }
            ListBox list = (ListBox)form.Controls[0];
            list.Items.Clear();
            foreach (ModelItem item in Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.SelectedItems)
                list.Items.Add(item.DisplayName + "  " + item.BoundingBox());
        }
    }

    /// <summary>
    /// Log lines of the plug-in.
    /// </summary>
    public class CrLog
    {
        public static void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(message, StaticUtility.Title);
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        public static void MessageBox(string title, string message)
        {
            WriteLine(title + ": " + message);
            System.Windows.Forms.MessageBox.Show(message, title);
        }
    }

    /// <summary>
    /// Seconds elapsed since construction or the last Reset.
    /// </summary>
    public class TimeLapse
    {
        private readonly System.Diagnostics.Stopwatch mWatch = System.Diagnostics.Stopwatch.StartNew();

        public double Lapse => mWatch.Elapsed.TotalSeconds;

        public void Reset()
        {
            mWatch.Restart();
        }
    }

    /// <summary>
    /// String resource ids of the engine.
    /// </summary>
    public class IDS
    {
        public const int OpenCloudWorxProject = 2001;
        public const int SaveCloudWorxProject = 2002;
        public const int CloudWorxProjectm = 2003;
        public const int CloudWorxWarning = 2004;
        public const int SaveChanges = 2005;
        public const int CannotOpenBothJetCycloneClouds = 2006;
        public const int JetNotSupported = 2007;
        public const int SilhouetteNANoNormal = 2008;
        public const int SilhouetteNACyclone95 = 2009;
    }
}
