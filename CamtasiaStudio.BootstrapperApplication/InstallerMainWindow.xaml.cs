/*
 * Drives the installer's main window. The constructor sets up the view model as the DataContext
 * and stores the blocking-application result of CamtasiaRunningHelper.DetectCamtasia. It also
 * seeds the bootstrapper's internal state string with "Install" and routes the progress panel's
 * cancel request to the cancel dialog. Changes to CurrentInstallState switch the visible panel
 * through visual states. The internal state string, read back by the progress, finished and retry
 * handlers, picks which variant those panels show. A confirmed cancel sets IsCancelling, after
 * which CheckForCancelMessage turns engine results into Cancel, and closing the window exits the
 * bootstrapper.
 */
using CSBA.DataTypes;
using CSBA.Helpers;
using CSBA.ViewModel;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace CSBA
{
    /// <summary>
    /// Interaction logic for InstallerMainWindow.xaml
    /// </summary>
    public partial class InstallerMainWindow : Window
    {
        /// <summary>
        /// Engine wrapper used to read and write the internal state string, read the launch command
        /// and exit.
        /// </summary>
        private CamtasiaStudioBootstrapperApplication Bootstrapper;

        /// <summary>
        /// When this is false at the moment a cancel is confirmed, the finished panel is shown at
        /// once; SetupFinishedPanelState resets it to false.
        /// </summary>
        public bool IsWorking { get; set; }
        /// <summary>
        /// Once true, ShowCancelWindow opens no further dialog and CheckForCancelMessage returns
        /// Cancel; only CloseCancelWindow clears it.
        /// </summary>
        public bool IsCancelling { get; set; }
        /// <summary>
        /// When true, the close button closes the window instead of asking to cancel.
        /// </summary>
        public bool HasError { get; set; }
        /// <summary>
        /// The open cancel dialog, or null; set back to null when the dialog is confirmed or closed
        /// through CloseCancelWindow.
        /// </summary>
        SetupCancelWindow cancelWindow = null;

        public InstallerMainWindow(CamtasiaStudioBootstrapperApplication application)
        {
            this.Bootstrapper = application;
            // The ViewModel setter stores this as the DataContext, so XAML bindings resolve
            // against it.
            this.ViewModel = new MainWindowViewModel(Bootstrapper);
            this.InitializeComponent();
            this.IsWorking = false;
            this.IsCancelling = false;
            this.HasError = false;

            this.ViewModel.CSIsRunningVM.BlockingApplications = CamtasiaRunningHelper.DetectCamtasia();
            // The switch statements below compare this string against the InstallState names, so
            // it must hold an enum name as text.
            this.Bootstrapper.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", InstallState.Install.ToString());
            // The progress panel's cancel action opens the same confirmation dialog as the close
            // button; the bool result is discarded.
            this.ProgressPanel.SetCancelSetupHandler((_sender, _e) => this.ShowCancelWindow());
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Shows the panel that CurrentInstallState names through the window's visual states
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentInstallState")
            {
                VisualStateManager.GoToElementState(this.MainGrid, GetPanelStateName(this.ViewModel.CurrentInstallState), true);
            }
        }

        /// <summary>
        /// Change and Repair share the change panel, Finished and Cancel share the finished panel,
        /// and Install or any unlisted value falls to the install panel; e.g. Repair gives
        /// "MainPage_ChangeVisible".
        /// </summary>
        public static string GetPanelStateName(InstallState installState)
        {
            switch (installState)
            {
                case InstallState.Options: return "MainPage_OptionsVisible";
                case InstallState.Uninstall: return "MainPage_UninstallVisible";
                case InstallState.Modify: return "MainPage_ModifyVisible";
                case InstallState.Change:
                case InstallState.Repair: return "MainPage_ChangeVisible";
                case InstallState.Progress: return "MainPage_ProgressVisible";
                case InstallState.CSIsRunning: return "MainPage_CamtasiaIsRunningVisible";
                case InstallState.ErrorMessage: return "MainPage_ErrorVisible";
                case InstallState.Finished:
                case InstallState.Cancel: return "MainPage_FinishedVisible";
                default: return "MainPage_InstallVisible";
            }
        }

        /// <summary>
        /// The getter returns null if the DataContext is not a MainWindowViewModel.
        /// </summary>
        public MainWindowViewModel ViewModel
        {
            get
            {
                return this.DataContext as MainWindowViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #region SwitchingSubPages

        /// <summary>
        /// Picks the progress variant from the internal state string; a missing or unknown string
        /// is treated like "Install", which also starts the marketing animation.
        /// </summary>
        public void SetupProgressPanelState()
        {
            switch (this.Bootstrapper.GetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE"))
            {
                default:
                case "Install":
                    this.ViewModel.ProgressVM.ProgressState = ProgressState.Prepare;
                    this.ViewModel.MarketingAnimationVM.StartAnimation = true;
					break;
                case "Modify":
                    this.ViewModel.ProgressVM.ProgressState = ProgressState.Modify;
                    break;
                case "Repair":
                    this.ViewModel.ProgressVM.ProgressState = ProgressState.Repair;
                    break;
                case "Uninstall":
                    this.ViewModel.ProgressVM.ProgressState = ProgressState.Uninstall;
                    break;
                case "Cancel":
                    this.ViewModel.ProgressVM.ProgressState = ProgressState.Cancel;
                    break;
            }
        }

        /// <summary>
        /// Same mapping as SetupProgressPanelState but for the finish variant, and it then clears
        /// IsWorking.
        /// </summary>
        public void SetupFinishedPanelState()
        {
            switch (this.Bootstrapper.GetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE"))
            {
                default:
                case "Install":
                    this.ViewModel.FinishedVM.FinishState = FinishState.Install;
                    this.ViewModel.MarketingAnimationVM.StartAnimation = true;
                    break;
                case "Modify":
                    this.ViewModel.FinishedVM.FinishState = FinishState.Modify;
                    break;
                case "Repair":
                    this.ViewModel.FinishedVM.FinishState = FinishState.Repair;
                    break;
                case "Uninstall":
                    this.ViewModel.FinishedVM.FinishState = FinishState.Uninstall;
                    break;
                case "Cancel":
                    this.ViewModel.FinishedVM.FinishState = FinishState.Cancel;
                    break;
            }

            this.IsWorking = false;

        }

        #endregion

        #region ButtonEvents
        void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// On the finished panel this completes via FinishedVM.Finish; with a blocking application
        /// or an error it closes the window, which exits through OnWindowClosed; otherwise it asks
        /// for cancel confirmation.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel.CurrentInstallState == InstallState.Finished)
            {
                this.ViewModel.FinishedVM.Finish();
            }
            else if (this.ViewModel.CSIsRunningVM.BlockingApplications != BlockingApplications.None || this.HasError)
            {
                this.Close();
            }
            else
            {
                this.ShowCancelWindow();
            }

        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Exit code 0 is passed whatever the outcome of the setup.
            this.Bootstrapper.Exit(0);
        }
        #endregion

        #region CancelSetup
        /// <summary>
        /// Returns true if the cancel was confirmed now or a cancel is already under way, false if
        /// the dialog was dismissed.
        /// </summary>
        public bool ShowCancelWindow()
        {
            if (!this.IsCancelling)
            {
                this.cancelWindow = new SetupCancelWindow();
                // Confirm handler: switching the state string to "Cancel" makes later progress and
                // finish setup show their Cancel variants.
                this.cancelWindow.SetExitSetupHandler((_sender, _e) =>
                {
                    this.IsCancelling = true;
                    this.ViewModel.ProgressVM.ProgressState = ProgressState.Cancel;
                    this.Bootstrapper.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", DataTypes.InstallState.Cancel.ToString());
                    // Setting DialogResult to true makes the ShowDialog call below return true.
                    this.cancelWindow.DialogResult = true;
                    this.cancelWindow.Close();
                    this.cancelWindow = null;
                    this.ViewModel.ProgressVM.UseActualValue = true;
                    // With IsWorking false, the finished panel is shown here at once, using the
                    // Cancel finish state from the string set above.
                    if (!IsWorking)
                    {
                        this.ViewModel.CurrentInstallState = InstallState.Finished;
                        this.SetupFinishedPanelState();
                    }
                });
             
                if (this.cancelWindow.ShowDialog() == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Dismisses an open cancel dialog from code and clears IsCancelling; does nothing if no
        /// dialog is open.
        /// </summary>
        public void CloseCancelWindow()
        {
            if (this.cancelWindow != null)
            {
                this.IsCancelling = false;
                this.cancelWindow.Close();
                this.cancelWindow = null;
            }
        }

        /// <summary>
        /// Passes the engine result through unchanged unless a cancel was confirmed; e.g. an Ok
        /// result becomes Cancel once IsCancelling is true.
        /// </summary>
        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result CheckForCancelMessage(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result result)
        {
            if (this.IsCancelling)
            {
                result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
            }

            return result;
        }
        #endregion


        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {

            // Retry re-runs detection and only moves on when no blocking application remains;
            // otherwise the current panel stays.
            this.ViewModel.CSIsRunningVM.BlockingApplications = CamtasiaRunningHelper.DetectCamtasia();

            if (this.ViewModel.CSIsRunningVM.BlockingApplications == BlockingApplications.None)
            {
                switch (this.Bootstrapper.GetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE"))
                {
                    // Other strings, such as "Cancel", leave the current panel unchanged.
                    case "Install":
                        this.ViewModel.CurrentInstallState = InstallState.Install;
                        break;
                    case "Uninstall":
                        this.ViewModel.CurrentInstallState = InstallState.Change;
                        // An "Uninstall" string normally leads to the change panel. Only when the
                        // engine was launched with the Uninstall action does it go to the
                        // uninstall panel, writing the string again.
                        if (this.Bootstrapper.Command.Action == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
                        {
                            this.Bootstrapper.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", InstallState.Uninstall.ToString());
                            this.ViewModel.CurrentInstallState = InstallState.Uninstall;
                        }
                        break;
                    case "Modify":
                    case "Repair":
                        this.ViewModel.CurrentInstallState = InstallState.Change;
                        break;
                }
            }
        }

    }
}
