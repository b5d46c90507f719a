/*
 * Progress page whose constructor publishes its progress bar, percentage text and log into the
 * shared ProgressControl, so code on the worker thread can update them while this page is shown.
 */
using System.Windows;
using System.Windows.Controls;

using sheep.src.Control;

namespace sheep.src.Windows.Pages
{
    /// <summary>
    /// Interaction logic for RackEvaluationProgress.xaml
    /// </summary>
    public partial class RackEvaluationProgressPage : Page
    {
        public RackEvaluationProgressPage()
        {
            InitializeComponent();

            ProgressControl.RackEvaluatorProgressBar = this.rackEvaluationProgressBar;
            ProgressControl.RackEvaluatorProgressText = this.rackEvaluationProgressText;
            ProgressControl.RackEvaluatorProgressLogs = this.rackEvaluationProgressLogs;
        }
    }
}
