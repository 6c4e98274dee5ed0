using System.Windows.Forms;

namespace VeltaLin
{
    public class MyProgressBar : ProgressBar
    {
        /// <summary>
        /// Runs the marquee while true; false shows a still bar.
        /// </summary>
        public bool Animate
        {
            get { return Style == ProgressBarStyle.Marquee; }
            set { Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks; }
        }
    }
}
