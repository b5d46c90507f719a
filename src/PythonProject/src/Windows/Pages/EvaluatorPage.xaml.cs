/*
 * Drives the rack evaluation: after RF is confirmed off, it walks every rack on a worker thread,
 * reads its rack and bootloader versions, checks that it can enter bootloader mode, and records
 * the results in the shared EvaluationControl state. Progress goes to ProgressControl, whose
 * controls RackEvaluationProgressPage registers, and every UI update from the worker goes through
 * Dispatcher.Invoke. Clicking Evaluate runs the RF check, navigates to the progress page, runs
 * evaluateRacks, and then navigates back. The labels written to EvaluationControl are what the
 * constructor restores on later visits.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

using sheep.src.Control;

namespace sheep.src.Windows.Pages
{
    /// <summary>
    /// Interaction logic for EvaluatorPage.xaml
    /// </summary>
    public partial class EvaluatorPage : Page
    {

        /// <summary>
        /// A rack is flagged and passed over once its retry count from EvaluationControl exceeds
        /// this value; the same value also scales the retry percentages on the progress bar.
        /// </summary>
        private int MAX_NUMBER_OF_RETRIES = 3;
        /// <summary>
        /// These 3-second polls come after the 5-second wait that follows ToggleRF(false), so RF
        /// has about 14 seconds to read off.
        /// </summary>
        private int WAITING_FOR_RF_MAX_RETRIES = 3; // 3 times * 3000ms = total of 9000ms / 9 sec total
        /// <summary>
        /// Number of reads allowed per version value; each read, successful or not, is followed by
        /// a 1-second sleep, so a rack spends 1–5 seconds on each version.
        /// </summary>
        private int GET_VERSION_RETRIES = 5;
        public bool evaluationComplete = false;

        public Dictionary<int, RackInfo> rackInfoMap = new Dictionary<int, RackInfo>();

        public EvaluatorPage()
        {
            InitializeComponent();

            // A null shared value leaves the XAML default in place; otherwise the page shows the
            // last evaluation, including its rack grid.
            if (EvaluationControl.evaluatorStatusLabel != null)
                this.evaluatorStatusLabel.Content = EvaluationControl.evaluatorStatusLabel;

            if (EvaluationControl.evaluatorButtonLabel != null)
                this.btnEvaluate.Content = EvaluationControl.evaluatorButtonLabel;

            if (EvaluationControl.rackInfoMap != null)
                this.evaluatorReportGrid.ItemsSource = EvaluationControl.rackInfoMap;
        }

        /// <summary>
        /// Called from the worker thread, so each log line is posted to the UI thread on its own;
        /// the line text comes from RackInfo's string conversion.
        /// </summary>
        public void DumpRackInformation()
        {
            foreach (KeyValuePair<int, RackInfo> entry in EvaluationControl.rackInfoMap)
            {
                this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Rack " + entry.Key + ": " + entry.Value); });
            }
        }

        /// <summary>
        /// Runs off the UI thread and blocks with Thread.Sleep between hardware calls; ns is used
        /// only at the end to return to the previous page.
        /// </summary>
        private bool evaluateRacks(NavigationService ns)
        {
            // Clears results from any earlier run so the shared grid shows only this pass.
            EvaluationControl.rackInfoMap.Clear();
            int numOfRacks = Application.ReadNumberOfRacks();

            // Set while a rack is being retried, so that pass skips clearing the log and reading
            // versions, and keeps the versions already recorded.
            bool isRetryingAttempt = false;

            string rackVersion = SheepConstants.UNKNOWN_VERSION;
            string bootloaderVersion = SheepConstants.UNKNOWN_VERSION;

            for(int rack = 1; rack <= numOfRacks; rack++) //start at 1..numOfRacks
            {
                if (isRetryingAttempt == false) //only clear it if we are not retrying
                {
                    this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogClear(); });
                    this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Validating Rack " + rack); });
                }

                // Runs on every pass over a rack, retries included; the flag branch below compares
                // the resulting count with MAX_NUMBER_OF_RETRIES.
                EvaluationControl.UpdateRackInfoRetryCount(rack);

                if (!isRetryingAttempt) //only execute version finding and printing it if we not retrying
                {
                    rackVersion = SheepConstants.UNKNOWN_VERSION;
                    bootloaderVersion = SheepConstants.UNKNOWN_VERSION;

                    int versionRetry = 0;
                    // Stops at the first read that is not UNKNOWN_VERSION, or after
                    // GET_VERSION_RETRIES reads; if every read fails, UNKNOWN_VERSION is still
                    // recorded for the rack.
                    while (rackVersion == SheepConstants.UNKNOWN_VERSION && versionRetry < GET_VERSION_RETRIES)
                    {
                        rackVersion = Application.ReadRackVersion(rack);
                        versionRetry++;
                        if (rackVersion == SheepConstants.UNKNOWN_VERSION)
                        {
                            this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Unable to reach system. Attemping to read rack version. Failed attempt " + versionRetry + "/" + GET_VERSION_RETRIES + ". Trying again."); });
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                    if (rackVersion != SheepConstants.UNKNOWN_VERSION)
                    {
                        this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Rack version: " + rackVersion); });
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Failed to fetch rack version " + versionRetry + "/" + GET_VERSION_RETRIES + " attempts."); });
                    }
                    EvaluationControl.AddRackVersion(rack, rackVersion);

                    versionRetry = 0;
                    // The same bounded retry for the bootloader version, with the counter reset
                    // first.
                    while (bootloaderVersion == SheepConstants.UNKNOWN_VERSION && versionRetry < GET_VERSION_RETRIES)
                    {
                        bootloaderVersion = Application.ReadBootloaderVersion(rack);
                        versionRetry++;
                        if (bootloaderVersion == SheepConstants.UNKNOWN_VERSION)
                        {
                            this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Unable to reach system. Attemping to read rack version. Failed attempt " + versionRetry + "/" + GET_VERSION_RETRIES + ". Trying again."); });
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                    if (bootloaderVersion != SheepConstants.UNKNOWN_VERSION)
                    {
                        this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Bootloader version: " + bootloaderVersion); });
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Failed to fetch bootloader version " + versionRetry + "/" + GET_VERSION_RETRIES + " attempts."); });
                    }
                    EvaluationControl.AddRackBootloaderVersion(rack, bootloaderVersion);
                }

                // A rack reporting 0 is switched into bootloader mode; the second check decides
                // success, so any value other than 1 counts as an issue.
                if (Application.CheckIfRackInBootloaderMode(rack) == 0)
                {
                    Application.PutRackInBootloaderMode(rack);
                }

                if (Application.CheckIfRackInBootloaderMode(rack) == 1)
                {
                    this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Rack " + rack + " successful."); });
                }
                else if(EvaluationControl.GetRackInfoRetryCount(rack) > MAX_NUMBER_OF_RETRIES) //last retry failed, flag and move forward
                {
                    // Reached when the rack is still not in bootloader mode and its retry count is
                    // over the limit; the rack is marked invalid and then falls through to the
                    // same take-out and progress steps as a successful rack.
                    EvaluationControl.AddRackBootloaderInvalid(rack); //failed on a rack, but need to move forward? last retry

                    this.Dispatcher.Invoke(() => { ProgressControl.RackEvaluatorProgressLogPrintLn("Issue detected " + MAX_NUMBER_OF_RETRIES + "/" + MAX_NUMBER_OF_RETRIES + " attempts. Flagging Rack " + rack); });
                }
                else //retry
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ProgressControl.RackEvaluatorProgressLogPrintLn("Issue detected. Attempting to retry " + EvaluationControl.GetRackInfoRetryCount(rack) + "/" + MAX_NUMBER_OF_RETRIES);

                        // Places the bar inside this rack's slice; e.g. with 4 racks, rack 2 and
                        // retry count 1: (1/3 × 0.25 + 0.25) × 100 ≈ 33.3, rounded to 33 and shown
                        // as 32%.
                        double retryVal = ((double)EvaluationControl.GetRackInfoRetryCount(rack) / MAX_NUMBER_OF_RETRIES * (1.0 / numOfRacks) + ((rack - 1) / (double)numOfRacks)) * 100;
                        retryVal = Math.Round(retryVal, 0);
                        ProgressControl.RackEvaluatorProgressBar.Value = retryVal - 1;
                        ProgressControl.RackEvaluatorProgressText.Text = $"{retryVal - 1}%";
                    });

                    // Leaves bootloader mode before the retry; decrementing rack cancels the
                    // loop's increment, so the same rack runs again.
                    Application.TakeRackOutOfBootloaderMode(rack);
                    rack--; //so we can go back a rack, retry it until it doesnt error
                    isRetryingAttempt = true;
                    continue;
                }

                // Every rack that reaches this point, successful or flagged, is taken out of
                // bootloader mode; the status read after it is discarded.
                Application.TakeRackOutOfBootloaderMode(rack);
                Application.CheckIfRackInBootloaderMode(rack);

                this.Dispatcher.Invoke(() =>
                {
                    // Fraction of racks finished, e.g. rack 3 of 4 gives 75; it is not rounded, so
                    // 1 of 3 shows the full 33.333…%.
                    double val = ((double)rack / numOfRacks) * 100;
                    ProgressControl.RackEvaluatorProgressBar.Value = val;
                    ProgressControl.RackEvaluatorProgressText.Text = $"{val}%";
                    ProgressControl.RackEvaluatorProgressLogPrintLn("Complete.");
                });
                // Reset so the next rack gets a fresh log and fresh version reads.
                isRetryingAttempt = false;
            }

            DumpRackInformation();


            this.Dispatcher.Invoke(() =>
            {
                // Kept in shared state, not on this page, so the constructor can restore them when
                // an EvaluatorPage is built later.
                EvaluationControl.evaluatorStatusLabel = "System/Transmitter Evaluation Complete";
                EvaluationControl.evaluatorButtonLabel = "Reevaluate System/Transmitter";
            });

            // Navigation must run on the UI thread; CanGoBack covers the case where no earlier
            // page is in the journal.
            this.Dispatcher.Invoke(() => { if (ns.CanGoBack) ns.GoBack(); });

            // Every run that finishes returns true; exceptions from the hardware calls are not
            // caught here.
            return true;
        }


        /// <summary>
        /// Runs on a worker thread (see ButtonEvaluate_Click) and returns true only when RF reads
        /// off and the user has agreed to continue.
        /// </summary>
        private bool ShowOffAirWarnings() {
            int rfValue = Application.IsRFOn();

            // 0 means Off
            // 1 means On
            // -1 means failed
            if (rfValue == -1)
            {
                MessageBox.Show("Unable to verify RF is toggled off. Please try again later.", "RF On/Off Error");
                return false; //init failed? or bad command path
            }

            // A value of 0 means the user has not been asked yet; after ToggleRF it starts at 1
            // and counts the 3-second polls.
            int retryCount = 0;
            while (rfValue != 0) { //while RF is ON
                if (retryCount != 0) //used to sleep for 9 seconds, 3 times, then continue onward
                {
                    // With the counter starting at 1, three polls run (counts 1, 2, 3) before it
                    // reaches 4 and the check gives up; a -1 read inside the loop counts as not
                    // off and polling continues.
                    if (retryCount > this.WAITING_FOR_RF_MAX_RETRIES)
                    {
                        MessageBox.Show("Unable to verify RF is toggled off. Please try again later.", "RF On/Off Error");
                        return false;
                    }
                    System.Threading.Thread.Sleep(3000);
                    rfValue = Application.IsRFOn();
                    retryCount++;
                }
                else if (MessageBox.Show("Continuing evaluation will turn RF off. You will need to manually turn RF back on once finished.\n\nDo you wish to continue?", "Off Air Warning", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Application.ToggleRF(false); //rf off

                    System.Threading.Thread.Sleep(5000); //see if rf toggled off, if not we need to verify if a transmitter has been turned off somehow
                    retryCount = 1; //set it to 1 to sleep 3sec 3 times
                    rfValue = Application.IsRFOn();

                }
                else
                {
                    return false; //user clicked no, so dont evaluate fail
                }
            }

            // retryCount is still 0 only if the first read was already 0, because any read showing
            // RF on either returns or sets it to 1.
            if (rfValue == 0 && retryCount == 0) //RF is already off? ask for approval anyway
            {
                if (MessageBox.Show("RF is already off. You will need to manually turn RF back on once finished.\n\nYou may need to power cycle the system/transmitter once evaluation is finished.\n\nDo you wish to continue?", "RF On/Off", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    return true;
                } else {
                    return false; //user clicked no, so dont evaluate fail
                }
            }

            return true;
        }

        private async void ButtonEvaluate_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while the RF check runs so a second click cannot start another evaluation.
            btnEvaluate.IsEnabled = false;
            // Run off the UI thread because the RF check can sleep for about 14 seconds.
            bool valid = await Task.Run(() => { return ShowOffAirWarnings(); });
            if (!valid) 
            {
                btnEvaluate.IsEnabled = true;
                return;
            }

            Uri page = new Uri("src/Windows/Pages/RackEvaluationProgressPage.xaml", UriKind.Relative);

            NavigationService ns = NavigationService.GetNavigationService(this);


            // The progress page registers its bar, text and log in ProgressControl, and
            // evaluateRacks writes to those.
            ns.Navigate(page); //progress status bar


            // The worker receives ns so it can navigate back when it finishes.
            bool status = await Task.Run(() => {
                return evaluateRacks(ns); 
            });

            if(status == true)
                MessageBox.Show("Please verify that the AUI is not reporting any rack alarms before attempting to RF on. If any are present, you will need to power cycle the system/transmitter.", "Evaluation Complete", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ButtonLogout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from logout or navigation is caught below, and the page stays
                // where it is.
                Application.Logout();
                Uri page = new Uri("src/Windows/Pages/LoginPage.xaml", UriKind.Relative);

                NavigationService.GetNavigationService(this).Navigate(page);
            }
            catch (Exception exp)
            {
                
            }
        }
    }
}
