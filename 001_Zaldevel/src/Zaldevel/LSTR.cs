/*
 * Holds user-facing captions and message texts as compile-time string constants, so every caller
 * uses the same wording. The class has no state or methods, and each member is referenced directly
 * as LSTR.Name.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Zaldevel
{
    using MBOX = System.Windows.Forms.MessageBox;

    /// <summary>
    ///  String for generic message box.
    /// </summary>
    internal class LSTR
    {
        // Common names
        public const string Test = "Test";
        public const string Update = "Update";
        public const string Delete = "Delete";
        public const string Export = "Export";
        public const string UpdateAll = "Update All";
        public const string DeleteAll = "Delete All";
        public const string ResetAll = "Reset All";
        public const string AddTest = "Add Test";
        public const string Select = "Select";
        public const string Setting = "Setting";
        public const string Threshold = "Threshold"; 
        /// <summary>
        /// Unlike the other labels, this one already ends in a colon, so appending another would
        /// double it.
        /// </summary>
        public const string ClashTypeCn = "Clash Type:"; 
        public const string Name = "Name";
        public const string Standard = "Standard";
        public const string Sets = "Sets";
        public const string CurrentSelection = "Current Selection";
        public const string Run = "Run";
        public const string Results = "Results";

        public const string Isolation = "Isolation";
        public const string Bold = "Bold";
        public const string ThreeDItem = "3D Item";
        public const string ZoomToObj = "Zoom To Object";
        public const string PointCloud = "Point Cloud";
        public const string Transparent = "Transparent";
        public const string HideOthers = "Hide Others";
        public const string Points = "Points";
        public const string Status = "Status";
        public const string Clashes = "Clashes";
        public const string New = "New";
        public const string Active = "Active";
        public const string Reviewed = "Reviewed";
        public const string Approved = "Approved";
        public const string Missing = "Missing";
        public const string Found = "Found";
        public const string ApprovedBy = "Approved By";
        public const string Resolved = "Resolved";
        public const string Comments = "Comments";
        public const string Close = "Close";
        public const string Information = "Information";

        public const string FuncNotSupportedInJSE = "Function is not supported in JetStream Experience.";

        /// <summary>
        /// Has placeholder {0} for a description and {1} for an extension, which is used twice.
        /// string.Format(FilterAllFilesFmt, "Text", "txt") gives "Text (*.txt)|*.txt|All Files
        /// (*.*)|*.*", the description|pattern pairs a FileDialog.Filter expects.
        /// </summary>
        public const string FilterAllFilesFmt = "{0} (*.{1})|*.{1}|All Files (*.*)|*.*";

        /// <summary>
        /// Each \n starts a new line; the doubled \n leaves a blank line between the paragraphs of
        /// the message.
        /// </summary>
        public const string RegistryFixRestart = "One time update:\nWe have registered CloudWorx plug-in for the new user.\n\nPlease restart Navisworks to use CloudWorx commands.";
    } // class LSTR {
}
