/*
 * Shows an image in a modal tool window sized to the image, shrunk proportionally when it would
 * not fit the primary screen's working area, and closed by a click on the image or form. The two
 * static fields are replaced on every call, so the form must exist before InitializeComponent, and
 * the image must be set before MyResize reads the picture box size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Structure
{
    /// <summary>
    /// View an image in original resolution
    /// This class can be used to show an image in its original resolution
    /// and size ratio armoungmenth other images.
    /// 
    /// On every click the image will be closed.
    /// </summary>
    public static class OriginalImageView
    {
        private static PictureBox _pbImage;
        private static Form _form;


        public static void ShowDialog(Image img)
        {
            // A null image shows nothing.
            if (img == null)
                return;

            _form = new Form();
            _form.Size = System.Drawing.Size.Empty;
            InitializeComponent();
            // With AutoSize the picture box takes the image size here, which MyResize reads
            // through Right and Bottom.
            _pbImage.Image = img;
            MyResize();
            _form.StartPosition = FormStartPosition.CenterParent;
            _form.ShowIcon = false;
            _form.ShowInTaskbar = false;
            _form.Cursor = Cursors.Hand;

            _form.ShowDialog();
        }

        private static void LargeImageView_Load(object sender, EventArgs e)
        {

        }

        private static void MyResize()
        {
            //Set working defaults
            _pbImage.SizeMode = PictureBoxSizeMode.AutoSize;
            _pbImage.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            // Picture box edges (position 12 plus image size) plus margins give the needed client
            // size.
            Size newSize = new Size(_pbImage.Right + _pbImage.Margin.Horizontal + _form.Margin.Horizontal,
                                           _pbImage.Bottom + _pbImage.Margin.Vertical + _form.Margin.Vertical);


            bool imgresized = false;
            // Height is fitted first, then width on the already reduced size, both scaled alike;
            // e.g. height 1250 on a 1000 high area gives ratio 0.8, so 1000 by 0.8 times the
            // width.
            float ratio = (float)Screen.PrimaryScreen.WorkingArea.Height / (float)newSize.Height;
            if (ratio < 1)
            {
                newSize.Height = (int)(newSize.Height * ratio);
                newSize.Width = (int)(newSize.Width * ratio);
                imgresized = true;
            }

            ratio = (float)Screen.PrimaryScreen.WorkingArea.Width / (float)newSize.Width;
            if (ratio < 1)
            {
                newSize.Width = (int)(newSize.Width * ratio);
                newSize.Height = (int)(newSize.Height * ratio);
                imgresized = true;
            }

            // Zoom with four-side anchoring lets the image shrink with the smaller client area,
            // keeping its aspect.
            if (imgresized)
            {
                _pbImage.SizeMode = PictureBoxSizeMode.Zoom;
                _pbImage.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            }

            _form.ClientSize = newSize;
        }

        private static void InitializeComponent()
        {
            _pbImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(_pbImage)).BeginInit();
            _form.SuspendLayout();
            // 
            // pbImage
            // 
            _pbImage.Location = new System.Drawing.Point(12, 12);
            _pbImage.Name = "_pbImage";
            _pbImage.Size = new System.Drawing.Size(114, 73);
            _pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            _pbImage.TabIndex = 0;
            _pbImage.TabStop = false;
            _pbImage.Click += new EventHandler(MyClick);
            // 
            // OriginalImageView
            // 
            _form.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            _form.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            _form.ClientSize = new System.Drawing.Size(138, 97);
            _form.Controls.Add(_pbImage);
            _form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            _form.MaximizeBox = false;
            _form.Name = "OriginalImageView";
            _form.Load += new System.EventHandler(LargeImageView_Load);
            _form.Click += new EventHandler(MyClick);
            ((System.ComponentModel.ISupportInitialize)(_pbImage)).EndInit();
            _form.ResumeLayout(false);
            _form.PerformLayout();
        }

        /// <summary>
        /// Closing the form ends the modal ShowDialog call.
        /// </summary>
        private static void MyClick(object sender, EventArgs e)
        {
            _form.Close();
        }
    }
}
