/*
 * Collects the export target folder, the output format and the rotate option in a modal dialog
 * that is built anew on each ShowDialog call. The public properties both seed the controls and
 * receive the choices. They are written back only when the dialog closes with OK, so a cancelled
 * dialog leaves the previous values, and the next call starts from them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PhotometryExport
{
    /// <summary>
    /// The export dialog: a target folder (typed or chosen with the folder browser), the output
    /// format (LDT, IES or the files as they are) and whether IES sizes are turned by 90°.
    /// The choices stay for the next ShowDialog.
    /// </summary>
    public class PhotometricFolderBrowser
    {
        public string TitleText { get; set; } = "Export photometry";

        public string OKText { get; set; } = "OK";

        public string CancelText { get; set; } = "Cancel";

        public string ExportFormatText { get; set; } = "Export format";

        /// <summary>
        /// Text of the choice that writes each file in its own format.
        /// </summary>
        public string NoConvTex { get; set; } = "Original";

        /// <summary>
        /// Used as the starting folder only while FolderPath is null or empty.
        /// </summary>
        public string InitialFolder { get; set; }

        public string FolderPath { get; set; }

        public bool AllowFolderCreation { get; set; }

        public bool RotateBy90 { get; set; }

        public PhotometryType PhotometryType { get; set; }

        public DialogResult ShowDialog()
        {
            using (var form = new Form())
            {
                form.Text = TitleText;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ClientSize = new Size(420, 200);

                // A FolderPath from an earlier OK takes precedence over InitialFolder, so the
                // dialog reopens at the last chosen folder.
                var folder = new TextBox { Location = new Point(12, 14), Width = 340, Text = string.IsNullOrEmpty(FolderPath) ? InitialFolder : FolderPath };
                var browse = new Button { Location = new Point(360, 12), Width = 48, Text = "..." };
                browse.Click += (sender, e) =>
                {
                    // The browser opens at whatever the text box holds, whether typed or picked,
                    // and its result replaces that text only when the browser closes with OK.
                    using (var browser = new FolderBrowserDialog { SelectedPath = folder.Text, ShowNewFolderButton = AllowFolderCreation })
                    {
                        if (browser.ShowDialog(form) == DialogResult.OK)
                        {
                            folder.Text = browser.SelectedPath;
                        }
                    }
                };

                var format = new GroupBox { Location = new Point(12, 46), Size = new Size(396, 50), Text = ExportFormatText };
                var ldt = new RadioButton { Location = new Point(10, 20), Width = 75, Text = "LDT", Checked = PhotometryType == PhotometryType.LDT };
                var ies = new RadioButton { Location = new Point(90, 20), Width = 75, Text = "IES", Checked = PhotometryType == PhotometryType.IES };
                // Any type other than LDT or IES selects this choice; for example, Eulumdat, TM14
                // and the default NONE all check it.
                var original = new RadioButton { Location = new Point(170, 20), Width = 215, Text = NoConvTex, Checked = PhotometryType != PhotometryType.LDT && PhotometryType != PhotometryType.IES };
                format.Controls.AddRange(new Control[] { ldt, ies, original });

                var rotate = new CheckBox { Location = new Point(12, 108), Width = 300, Text = "Rotate by 90°", Checked = RotateBy90 };
                // OK starts disabled when no folder is set, and the TextChanged handler keeps it
                // disabled while the text box is empty, so OK is only offered once a folder is
                // entered.
                var ok = new Button { Location = new Point(252, 160), Width = 75, Text = OKText, DialogResult = DialogResult.OK, Enabled = !string.IsNullOrEmpty(folder.Text) };
                var cancel = new Button { Location = new Point(333, 160), Width = 75, Text = CancelText, DialogResult = DialogResult.Cancel };
                folder.TextChanged += (sender, e) => ok.Enabled = !string.IsNullOrEmpty(folder.Text);

                form.Controls.AddRange(new Control[] { folder, browse, format, rotate, ok, cancel });
                // Enter and Escape trigger OK and Cancel, and each button's DialogResult ends
                // ShowDialog with that result.
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                var result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    FolderPath = folder.Text;
                    // The three radio buttons map back to LDT, IES or NONE, so a type such as
                    // Eulumdat that was passed in comes back as NONE after OK.
                    PhotometryType = ldt.Checked ? PhotometryType.LDT : ies.Checked ? PhotometryType.IES : PhotometryType.NONE;
                    RotateBy90 = rotate.Checked;
                }
                return result;
            }
        }
    }
}
