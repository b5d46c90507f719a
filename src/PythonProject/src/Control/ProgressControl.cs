using System.Windows.Controls;

namespace sheep.src.Control
{
    /// <summary>
    /// The controls of RackEvaluationProgressPage, which the evaluation writes its progress to
    /// </summary>
    public static class ProgressControl
    {
        /// <summary>
        /// These are null until RackEvaluationProgressPage sets them.
        /// </summary>
        public static ProgressBar RackEvaluatorProgressBar;
        public static TextBlock RackEvaluatorProgressText;
        public static TextBlock RackEvaluatorProgressLogs;

        // kept here too, since the first lines can come before the progress page exists
        private static string log = "";

        public static void RackEvaluatorProgressLogClear()
        {
            log = "";
            ShowLog();
        }

        public static void RackEvaluatorProgressLogPrintLn(string line)
        {
            // The log only grows until it is cleared, and each line rewrites the whole Text.
            log += line + "\n";
            ShowLog();
        }

        private static void ShowLog()
        {
            // Setting the field alone shows nothing; the kept log appears at the next print or
            // clear.
            if (RackEvaluatorProgressLogs != null)
                RackEvaluatorProgressLogs.Text = log;
        }
    }
}
