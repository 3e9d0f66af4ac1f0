namespace StandardCatalogue
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The window shown while the catalogue starts: the logo and a progress bar that the start
    /// moves on step by step.
    /// </summary>
    public class SplashScreen : Form
    {
        private readonly ProgressBar _progressBar = new ProgressBar();

        public SplashScreen()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.BackColor = Color.White;
            this.ClientSize = new Size(320, 100);
            this.Text = CatalogueResource.WindowTitle;

            var logo = new PictureBox
            {
                Image = CatalogueResource.logo,
                SizeMode = PictureBoxSizeMode.Zoom,
                Bounds = new Rectangle(10, 10, 300, 60)
            };
            this._progressBar.Bounds = new Rectangle(10, 78, 300, 12);
            this.Controls.Add(logo);
            this.Controls.Add(this._progressBar);
        }

        public void Init(int minimum, int maximum, int step)
        {
            this._progressBar.Minimum = minimum;
            this._progressBar.Maximum = maximum;
            this._progressBar.Step = step;
            this._progressBar.Value = minimum;
        }

        public void PerformStep()
        {
            this._progressBar.PerformStep();
            this.Update();
        }
    }
}
