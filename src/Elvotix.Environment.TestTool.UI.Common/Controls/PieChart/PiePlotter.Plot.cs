using System.Threading;
using System.Windows;

namespace Elvotix.Environment.TestTool.UI.Common.Controls.PieChart
{
    public partial class PiePlotter
    {
        /// <summary>
        /// Marks the plot out of date and asks for an arrange pass, which rebuilds the slices and
        /// clears the mark.
        /// </summary>
        public void InvalidatePlot()
        {
            Interlocked.Exchange(ref _isPlotInvalidated, 1);
            InvalidateArrange();
        }

        /// <summary>
        /// The slices are sized from ActualWidth, which is set only after the arrange pass, so a
        /// new size plots again.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            InvalidatePlot();
        }
    }
}
