namespace CSBA
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using CSBA.DataTypes;
    using CSBA.Helpers;
    using CSBA.Interfaces;
    using CSBA.ViewModel;
    using CSBA.Windows;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using System.ComponentModel;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;

    /// <summary>
    /// The CamtasiaStudioBootstrapperApplication class handles the 
    /// Camtasia Studio bootstrapper application
    /// </summary>
    public class CamtasiaStudioBootstrapperApplication : BootstrapperApplication, ICamtasiaBootstrapperApplication
    {
        /// <summary>
        /// HRESULT value indicating that the operation was aborted
        /// </summary>
        public const int E_ABORT = -2147467260;

        /// <summary>
        /// Enumerated type of error codes described in http://msdn.microsoft.com/en-us/library/windows/desktop/ms681388%28v=vs.85%29.aspx
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// The application completed successfully.
            /// </summary>
            ERROR_SUCCESS = 0,

            /// <summary>
            /// The system cannot find the file specified.
            /// </summary>
            ERROR_FILE_NOT_FOUND = 2,

            /// <summary>
            /// The installation was terminated by the user.
            /// </summary>
            ERROR_INSTALL_USEREXIT = 1602,

            /// <summary>
            /// A fatal error occurred during installation or change.
            /// </summary>
            ERROR_INSTALL_FAILURE = 1603,

            /// <summary>
            /// The system must be restarted as soon as possible to complete installation. Installation was successful.
            /// </summary>
            ERROR_SUCCESS_REBOOT_INITIATED = 1641,

            /// <summary>
            /// The installation completed successfully, and the system must be restarted to complete configuration of the product.
            /// </summary>
            ERROR_SUCCESS_REBOOT_REQUIRED = 3010,

            /// <summary>
            /// The system does not meet the minimum requirements for installation.
            /// </summary>
            ERROR_SYSTEM_REQUIREMENTS = 5100,
        }

        /// <summary>
        /// Window for presenting burn
        /// </summary>
        private InstallerMainWindow _window;

        /// <summary>
        /// Bool value indicating if the Camtasia Studio main feature is installed
        /// </summary>
        private bool _detectedCSFeatureInstalled;
        
        /// <summary>
        /// Detected related bundle package information
        /// </summary>
        private Version _detectedRelatedBundle;

        /// <summary>
        /// Detected related MSI package information
        /// </summary>
        private Version _detectedRelatedMSI;

        /// <summary>
        /// Boolean identifying if a downgrade will occur
        /// </summary>
        private bool _isDowngrade;

        /// <summary>
        /// Boolean identifying if UI should be displayed to the user
        /// </summary>
        private bool _isQuietInstall;

        /// <summary>
        /// Gets or sets an exit code for the Application.
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// Gets or sets a boolean value indicating if a reboot is required
        /// </summary>
        public bool IsRestartRequired { get; set; }

        /// <summary>
        /// Gets or sets a boolean value indicating if a restart should occur
        /// on exit
        /// </summary>
        public bool RestartOnExit { get; set; }

        /// <summary>
        /// Variable for keeping track of current progress
        /// </summary>
        private int _currentProgress;

        /// <summary>
        /// Bootstrapper Application Data
        /// </summary>
        private BootstrapperApplicationData _bootstrapperApplicationData;

        /// <summary>
        /// Main entry point for the Camtasia Studio bootstrapper application
        /// </summary>
        protected override void Run()
        {
            // Pass any matching command line args to the engine
            PassCommandLineArgs();

            // Force application to launch with a certain language
            ForceLanguage();

            // Passive and None both count as quiet, so only a full-display launch shows the window
            // or any dialog. Every quiet path below either acts directly or quits with an exit
            // code.
            this._isQuietInstall = this.Command.Display != Display.Full;

            // Loaded before the mutex name is built, because the product code in that name comes
            // from this data. It also supplies launch conditions, install size and the .NET
            // display name later.
            this._bootstrapperApplicationData = BootstrapperApplicationDataLoader.Load();

            bool handleIsNew = false;

            // SOLVOFEN-20989: Generate a unique global mutex name (same for all instances of setup) for the SingleInstance test later
            string appMutexName = NeverTranslateNS.NeverTranslateClass.NeverTranslate(string.Format("Global\\{0}", this._bootstrapperApplicationData.GetMSIProductCode()));

            try
            {
                // SOLVOFEN-20989: Create a security context granting full access to anyone so that later processes can access this mutex
                // Otherwise, it's easily possible that processes like CaptiveAppEntry.exe will have insufficient rights to open this mutex
                MutexAccessRule ar = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                MutexSecurity sec = new MutexSecurity();
                sec.AddAccessRule(ar);

                // SOLVOFEN-20989: Create a const named mutex so we can test it to see if we're the first installer running or not.
                using (Mutex appMutex = new Mutex(true, appMutexName, out handleIsNew, sec))
                {
                    if (handleIsNew)
                    {
                        RunSingleInstance();
                    }
                }
            }
            catch (Exception ex)
            {
                Engine.Log(LogLevel.Standard, NeverTranslateNS.NeverTranslateClass.NeverTranslate(string.Format("Exception occurred: {0}", ex.Message)));

                // Reached only when an exception came before the mutex reported itself new, for
                // example while building the security object or creating the mutex. Setup still
                // runs, but without holding the mutex, so a second instance would not be detected.
                // Setting handleIsNew keeps the finally block from also reporting an install in
                // progress.
                if (!handleIsNew)
                {
                    Engine.Log(LogLevel.Standard, NeverTranslateNS.NeverTranslateClass.NeverTranslate("Exception occurred but since install did not occur, just to be safe, we will actually launch the setup"));
                    handleIsNew = true;
                    RunSingleInstance();
                }
            }
            finally
            {
                // SOLVOFEN-20989: If we didn't see this CS setup first, just quit
                if (!handleIsNew)
                {
                    Engine.Log(LogLevel.Error, NeverTranslateNS.NeverTranslateClass.NeverTranslate("There is already an installation in progress, not installing the application."));

                    if (!this._isQuietInstall)
                    {
                        MessageBox.Show(string.Format(CSBA.Properties.Resources.InstallAlreadyInProgress, CSBA.Properties.Resources.ApplicationName), CSBA.Properties.Resources.ApplicationName);
                    }

                    // This instance quits with 1 through Engine.Quit below. A quiet run gets only
                    // the log entry and no message box.
                    ExitCode = 1;
                }
            }

            // Reached after the dispatcher loop ends, or at once when another setup was running.
            // ExitCode then holds the apply status, or 1.
            Engine.Quit(ExitCode);
        }

        /// <summary>
        /// Internal method to Run the single instance of setup that ends up running
        /// </summary>
        private void RunSingleInstance()
        {
            // Created even for a quiet install, because every engine callback sends its work
            // through this window's Dispatcher. It is only shown for full display.
            this._window = new InstallerMainWindow(this);
            if (!this._isQuietInstall)
            {
                this._window.Show();
            }

            // Dispatcher.Run blocks this thread until its frames are exited. The detect, plan and
            // apply callbacks post their UI work into this loop.
            Engine.Detect();
            Dispatcher.Run();
        }

        /// <summary>
        /// Forces the UI to a certain culture.  This is currently an English only application
        /// so we always force English.
        /// </summary>
        private void ForceLanguage()
        {
            // Set before any resource string is read, so message boxes and dialogs resolve in
            // en-US whatever the machine's UI culture.
            CSBA.Properties.Resources.Culture = new System.Globalization.CultureInfo(NeverTranslateNS.NeverTranslateClass.NeverTranslate("en-US"));
        }

        /// <summary>
        /// Overriden method which is called when apply is kicked off
        /// </summary>
        /// <param name="args">ApplyBeginEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnApplyBegin(ApplyBeginEventArgs args)
        {
            this._window.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (ThreadStart)(() =>
                    {
                        this._window.ViewModel.CurrentInstallState = InstallState.Progress;
                        this._window.SetupProgressPanelState();
                    }));

            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);

            base.OnApplyBegin(args);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which is called when an msi package is about to execute.
        /// </summary>
        /// <param name="args">ExecutePackageBeginEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnExecutePackageBegin(ExecutePackageBeginEventArgs args)
        {
            // Ignore the event completely if we're not installing
            if (this.GetBootstrapperInternalState().Equals("Install", StringComparison.Ordinal))
            {
                this._window.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (ThreadStart)(() =>
                        {
                            if (args.PackageId.Equals("NetFx46Redist", StringComparison.Ordinal))
                            {
                                this._window.ViewModel.ProgressVM.ProgressState = ProgressState.InstallDotNet;
                                this._window.ViewModel.ProgressVM.StartFakeProgressTimerIfNecessary();
                            }

                            if (args.PackageId.Equals("CamtasiaStudioInstallerx64", StringComparison.Ordinal))
                            {
                                this._window.ViewModel.ProgressVM.ProgressState = ProgressState.InstallCamtasia;
                            }
                        }));
            }
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which is called when an msi package has finished executing.
        /// </summary>
        /// <param name="args">ExecutePackageCompleteEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnExecutePackageComplete(ExecutePackageCompleteEventArgs args)
        {
            // Ignore the event completely if we're not installing
            string bootstrapperState = this.GetBootstrapperInternalState();
            if (bootstrapperState.Equals("Install", StringComparison.Ordinal) ||
                bootstrapperState.Equals("Modify", StringComparison.Ordinal) ||
                bootstrapperState.Equals("Repair", StringComparison.Ordinal))
            {
                if (args.PackageId.Equals("NetFx46Redist", StringComparison.Ordinal))
                {
                    // Set a variable indicating if the install was successfull or not
                    int exitCode = this.HRESULT_CODE(args.Status);
                    // Success for the .NET package includes the reboot codes 1641 and 3010. The
                    // HRESULT 0x80070BC2 still reads as 3010 after masking. The engine variable
                    // set below records that success.
                    if ((int)ErrorCode.ERROR_SUCCESS == exitCode || (int)ErrorCode.ERROR_SUCCESS_REBOOT_INITIATED == exitCode || (int)ErrorCode.ERROR_SUCCESS_REBOOT_REQUIRED == exitCode)
                    {
                        this.SetString("FORCE_DOTNET_ALREADY_INSTALLED", NeverTranslateNS.NeverTranslateClass.NeverTranslate("1"));
                    }
                    else
                    {
                        this._window.Dispatcher.BeginInvoke(
                            DispatcherPriority.Background,
                            (ThreadStart)(() =>
                                {
                                    // The first error wins: this guard keeps a message already
                                    // shown from being replaced.
                                    if (!this._window.HasError)
                                    {
                                        this._window.ViewModel.ErrorMessageVM.ErrorCode = String.Format(CSBA.Properties.Resources.ErrorMessageDialog_ErrorTextBlock, exitCode);
                                        this._window.ViewModel.ErrorMessageVM.ErrorMessage = string.Format(CSBA.Properties.Resources.ErrorMessageDialog_DotNetInstallFailed, this.GetDotNetDisplayName(), RedirectHelper.FormRedirectUri("netinstallfailure"));
                                        this._window.HasError = true;
                                        this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                                    }
                                }));
                    }
                }
            }

            base.OnExecutePackageComplete(args);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Gets the HRESULT code from a full HRESULT Value
        /// </summary>
        /// <param name="hresult">hresult to convert to HRESULT code</param>
        /// <returns>hresult code</returns>
        private int HRESULT_CODE(int hresult)
        {
            // Keeps the low 16 bits. E_ABORT (0x80004004) gives 4. A Win32 error wrapped as an
            // HRESULT, such as 0x80070642, gives 1602. A plain positive code below 65536, such as
            // 3010, comes back unchanged.
            return hresult & 0xFFFF;
        }

        /// <summary>
        /// Overridden method called when apply is completed
        /// </summary>
        /// <param name="args">ApplyCompleteEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnApplyComplete(ApplyCompleteEventArgs args)
        {
            this.ExitCode = args.Status;
            this.IsRestartRequired = args.Restart == ApplyRestart.RestartRequired;

            if (!this._isQuietInstall)
            {
                // A non-negative status is success. E_ABORT, and any status whose low word is
                // 1602, are cancellations. All three lead to the finished panel instead of the
                // error panel.
                if (this.ExitCode >= 0 || this.ExitCode == CamtasiaStudioBootstrapperApplication.E_ABORT || this.HRESULT_CODE(this.ExitCode) == (int)ErrorCode.ERROR_INSTALL_USEREXIT)
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() =>
                            {
                                if (!this._window.HasError)
                                {
                                    // Only move to the next panel if no error occurred
                                    this._window.CloseCancelWindow();
                                    this._window.ViewModel.CurrentInstallState = InstallState.Finished;
                                    this._window.SetupFinishedPanelState();
                                }
                            }));
                }
                else
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() =>
                            {
                                // If there was no prior error, show the error dialog box
                                if (!this._window.HasError)
                                {
                                    // Win32Exception looks the low word up in the system message
                                    // table, so 1603 yields the system's text for that code.
                                    string errorMessage = new Win32Exception(this.HRESULT_CODE(this.ExitCode)).Message;

                                    // If the ErrorMessage is empty, show a generic failure message.
                                    if (string.IsNullOrEmpty(errorMessage))
                                    {
                                        this._window.ViewModel.ErrorMessageVM.ErrorCode = CSBA.Properties.Resources.ErrorMessageDialog_GenericErrorTextBlock;
                                        this._window.ViewModel.ErrorMessageVM.ErrorMessage = CSBA.Properties.Resources.ErrorMessageDialog_GeneralError;
                                        // WixBundleLog holds the engine's log path. When it is
                                        // absent, the log file is left empty.
                                        this._window.ViewModel.ErrorMessageVM.LogFile = this.Engine.StringVariables.Contains("WixBundleLog") ? this.Engine.StringVariables["WixBundleLog"] : string.Empty;
                                    }
                                    else
                                    {
                                        this._window.ViewModel.ErrorMessageVM.ErrorCode = String.Format(CSBA.Properties.Resources.ErrorMessageDialog_ErrorTextBlock, this.HRESULT_CODE(this.ExitCode));
                                        this._window.ViewModel.ErrorMessageVM.ErrorMessage = errorMessage;
                                    }

                                    this._window.HasError = true;
                                    this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                                }
                            }));
                }
            }
            else
            {
                // A quiet run has no panel to wait on, so it quits at once with the apply status.
                this.Engine.Quit(this.ExitCode);
            }

            Dispatcher.ExitAllFrames();
            base.OnApplyComplete(args);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which is called when related bundels are detected.
        /// </summary>
        /// <param name="args">DetectRelatedBundleEventArgs</param>
        protected override void OnDetectRelatedBundle(DetectRelatedBundleEventArgs args)
        {
            // Each related bundle overwrites the version, so the last one reported wins. The
            // downgrade flag is only ever set, never cleared, so one downgrade among several
            // related bundles blocks an Install.
            this._detectedRelatedBundle = args.Version;
            if (args.Operation == RelatedOperation.Downgrade)
            {
                this._isDowngrade = true;
            }
        }

        /// <summary>
        /// Overriden method which is called when related msi package are detected.
        /// </summary>
        /// <param name="args">DetectRelatedMsiPackageEventArgs</param>
        protected override void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs args)
        {
            // Prefix match, so ids that merely start with the main package id are handled too.
            // Every other MSI is ignored.
            if (!args.PackageId.StartsWith("CamtasiaStudioInstallerx64", StringComparison.Ordinal))
            {
                return;
            }

            // As with bundles, the last reported version wins. VerifyExistingVersion uses it only
            // when no related bundle was found.
            this._detectedRelatedMSI = args.Version;
            if (args.Operation == RelatedOperation.Downgrade)
            {
                this._isDowngrade = true;
            }
        }

        /// <summary>
        /// Overridden method which is called when an msi feature is detected
        /// </summary>
        /// <param name="args">DetectMsiFeatureEventArgs parameter</param>
        protected override void OnDetectMsiFeature(DetectMsiFeatureEventArgs args)
        {
            if (args.PackageId.StartsWith("CamtasiaStudioInstallerx64", StringComparison.Ordinal))
            {
                // If the base feature is installed, all other features are valid as well.
                if (args.FeatureId == "RegInfo.ini" && args.State == FeatureState.Local)
                {
                    // Once set, the flag stays true for the rest of detection. Only features
                    // reported after the base feature reach the switch below.
                    this._detectedCSFeatureInstalled = true;
                }

                if (this._detectedCSFeatureInstalled)
                {
                    switch (args.FeatureId)
                    {
                        case "Options_PPAddin":
                            if (args.State == FeatureState.Absent)
                            {
                                // Only an absent add-in writes the variable. When it is installed,
                                // the variable keeps its current value. OnPlanMsiFeature reads the
                                // same variable, so a Modify keeps an absent add-in absent.
                                this.SetString("SOLVOFEN_FEATURE_POWER_POINT_ADD_IN", NeverTranslateNS.NeverTranslateClass.NeverTranslate("0"));
                            }
                            break;
                    }
                }
            }
     
            base.OnDetectMsiFeature(args);
        }

        /// <summary>
        /// Overriden method which is called when an msi package is detected.
        /// </summary>
        /// <param name="args">DetectPackageCompleteEventArgs parameter</param>
        protected override void OnDetectPackageComplete(DetectPackageCompleteEventArgs args)
        {
            if (!args.PackageId.StartsWith("CamtasiaStudioInstallerx64", StringComparison.Ordinal))
            {
                return;
            }

            // Obsolete is treated the same as Present.
            if (PackageState.Present.Equals(args.State) || PackageState.Obsolete.Equals(args.State))
            {
                switch (this.Command.Action)
                {
                    case LaunchAction.Modify:
                        this.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", "Modify");
                        break;
                    case LaunchAction.Repair:
                        this.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", "Repair");
                        break;
                    // Uninstall, and an Install launched over an existing product, both map to
                    // "Uninstall". OnDetectComplete tells them apart by Command.Action and shows
                    // the Uninstall or Repair panel. Other launch actions leave the variable as it
                    // was.
                    case LaunchAction.Uninstall:
                    case LaunchAction.Install:
                        this.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", "Uninstall");
                        break;
                }
            }
            else
            {
                // Any state other than Present or Obsolete means a fresh install. Only the main
                // package reaches this point, so the state follows that package alone.
                this.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", "Install");
            }
        }

        /// <summary>
        /// Overriden method which is called when detection is completed
        /// </summary>
        /// <param name="args">DetectCompleteEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnDetectComplete(DetectCompleteEventArgs args)
        {
            if (0 == string.CompareOrdinal(this.GetBootstrapperInternalState(), "Install"))
            {
                // Only a fresh install takes the add-in choice from SOLVOFEN_INST_PP_ADDIN. For an
                // existing product, the value left by feature detection stands.
                this.PropagateCommandLineFeatureSwitchesToFeatureProperties();
            }

            // Queued before any check posts its own UI change. Both use Background priority, so
            // Initialize runs on the UI thread before any error or panel state set further down.
            this.InitializeUIBasedOnProperties();

            // The checks run in this order, and each stops at its first failure after showing its
            // error (full UI) or quitting with 1 (quiet). Only one reason is ever reported, so a
            // failed launch condition hides a version or downgrade problem.
            if (!this.VerifyLaunchConditions())
            {
                return;
            }

            if (!this.VerifyExistingVersion())
            {
                return;
            }

            if (!this.VerifyDowngrade())
            {
                return;
            }

            if (!this.VerifyBlockingApplications())
            {
                return;
            }

            if (0 == string.CompareOrdinal(this.GetBootstrapperInternalState(), "Install"))
            {
                if (!this._isQuietInstall)
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() => this._window.ViewModel.CurrentInstallState = InstallState.Install));
                }
                else
                {
                    this.Install();
                }
            }
            else if (0 == string.CompareOrdinal(this.GetBootstrapperInternalState(), "Uninstall"))
            {
                if (!this._isQuietInstall)
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() => this._window.ViewModel.CurrentInstallState = this.Command.Action == LaunchAction.Uninstall ? InstallState.Uninstall : InstallState.Repair));
                }
                else
                {
                    if (this.Command.Action == LaunchAction.Uninstall)
                    {
                        this.Uninstall();
                    }
                    else
                    {
                        // A quiet Install over an existing product does nothing and quits with 0.
                        this.Exit(0);
                    }
                }
            }
            else if (0 == string.CompareOrdinal(this.GetBootstrapperInternalState(), "Modify"))
            {
                if (!this._isQuietInstall)
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() => this._window.ViewModel.CurrentInstallState = InstallState.Change));
                }
                else
                {
                    this.Modify();
                }
            }
            else if (0 == string.CompareOrdinal(this.GetBootstrapperInternalState(), "Repair"))
            {
                if (!this._isQuietInstall)
                {
                    // Repair shares the Change panel with Modify.
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() => this._window.ViewModel.CurrentInstallState = InstallState.Change));
                }
                else
                {
                    this.Repair();
                }
            }
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which is called when an error occurs
        /// </summary>
        /// <param name="args">ErrorEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnError(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs args)
        {
            this._window.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (ThreadStart)(() =>
                    {
                        // Unlike the other handlers, this one does not check HasError first, so an
                        // engine error replaces any earlier message.
                        this._window.HasError = true;
                        this._window.ViewModel.ErrorMessageVM.ErrorCode = String.Format(CSBA.Properties.Resources.ErrorMessageDialog_ErrorTextBlock, args.ErrorCode);
                        // Code 1602 shows the user-cancelled text instead of the engine's message.
                        this._window.ViewModel.ErrorMessageVM.ErrorMessage = (int)ErrorCode.ERROR_INSTALL_USEREXIT != args.ErrorCode ? args.ErrorMessage : CSBA.Properties.Resources.ErrorMessageDialog_UserCanceledTextBlock;
                        this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                    }));

            base.OnError(args);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which is called when an msi execution progress is made
        /// </summary>
        /// <param name="args">ExecuteProgressEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnExecuteProgress(ExecuteProgressEventArgs args)
        {
            // The UI is only updated when the percentage changes. _currentProgress is still
            // updated when nothing is posted, for example after an error.
            if (!this._window.HasError && args.OverallPercentage != this._currentProgress)
            {
                this._window.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (ThreadStart)(() =>
                        {
                            this._window.ViewModel.CurrentInstallState = InstallState.Progress;
                            this._window.IsWorking = true;
                            this._window.ViewModel.ProgressVM.ExecuteProgressChanged(args.OverallPercentage);
                        }));
            }

            this._currentProgress = args.OverallPercentage;

            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);
            base.OnExecuteProgress(args);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which called when a file is in use
        /// </summary>
        /// <param name="args">ExecuteFilesInUseEventArgs paramter</param>
#pragma warning disable RETURNTYPE
        protected override void OnExecuteFilesInUse(ExecuteFilesInUseEventArgs args)
        {
            if (!this._isQuietInstall)
            {
                // Invoke rather than BeginInvoke, because args.Result must be set before this
                // callback returns to the engine. The engine thread waits until the dialog closes.
                this._window.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    (ThreadStart)(() =>
                        {
                            FilesInUseWindow filesInUseWindow = new FilesInUseWindow(this, args.Files);
                            bool? result = filesInUseWindow.ShowDialog();
                            // A confirmed dialog maps Retry to Ok and any other option to Ignore.
                            // Closing or declining the dialog cancels.
                            if (result.HasValue && true == result)
                            {
                                args.Result = FilesInUseOption.Retry == filesInUseWindow.FilesInUseOptionSelected ? Result.Ok : Result.Ignore;
                            }
                            else
                            {
                                args.Result = Result.Cancel;
                            }
                        }));
            }
            else
            {
                // Quiet mode always answers Ok without asking.
                args.Result = Result.Ok;
            }
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overridden method which is called when a plan for an msi package is started
        /// </summary>
        /// <param name="args">PlanPackageBeginEventArgs parameter</param>
        protected override void OnPlanPackageBegin(PlanPackageBeginEventArgs args)
        {
            // A repair request for the .NET redistributable is turned into no action, so Repair
            // does not rerun the framework installer. Other requests for that package pass through
            // unchanged.
            if (args.State == RequestState.Repair && args.PackageId.Equals("NetFx46Redist", StringComparison.Ordinal))
            {
                args.State = RequestState.None;
            }
        }

        /// <summary>
        /// Overridden method handling the plan complete event and applying if status is ok
        /// otherwise calling quit
        /// </summary>
        /// <param name="args">OnPlanComplete parameter</param>
        protected override void OnPlanComplete(PlanCompleteEventArgs args)
        {
            // A non-negative status means planning succeeded. IsWorking is set before Apply, so
            // the window already shows work in progress when apply callbacks arrive.
            if (args.Status >= 0)
            {
                // Notify the window that we started the work
                this._window.IsWorking = true;
                this.Engine.Apply(IntPtr.Zero);
            }
            else
            {
                this.Engine.Quit(args.Status);
            }

            base.OnPlanComplete(args);
        }

        /// <summary>
        /// Overriden method which is called when an msi feature is being planned
        /// </summary>
        /// <param name="args">PlanMsiFeatureEventArgs parameter</param>
        protected override void OnPlanMsiFeature(PlanMsiFeatureEventArgs args)
        {
            // Currently we treat all installed as all install.
            if (args.PackageId.StartsWith("CamtasiaStudioInstallerx64", StringComparison.Ordinal))
            {
                // Only Install and Modify force feature states; Repair and Uninstall keep the
                // engine's planned states. string.Compare with a null value is nonzero, so an
                // unset variable matches neither.
                if (string.Compare(this.GetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE"), "Install") == 0 ||
                    string.Compare(this.GetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE"), "Modify") == 0)
                {
                    // Request all features be installed.
                    args.State = FeatureState.Local;

                    switch (args.FeatureId)
                    {
                        case "Options_PPAddin":
                            {
                                if (string.Compare(this.GetString("SOLVOFEN_FEATURE_POWER_POINT_ADD_IN"), NeverTranslateNS.NeverTranslateClass.NeverTranslate("0")) == 0)
                                {
                                    // The add-in is left out only for an explicit "0". An unset
                                    // variable keeps it Local.
                                    args.State = FeatureState.Absent;
                                }
                            }

                            break;
                    }
                }
            }

            base.OnPlanMsiFeature(args);
        }

        /// <summary>
        /// Overriden method which is called when install progress has occured
        /// </summary>
        /// <param name="args">ProgressEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnProgress(ProgressEventArgs args)
        {
            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);

            base.OnProgress(args);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overridden method called when source has been resolved (i.e. the source
        /// needs to be downloaded to disk)
        /// </summary>
        /// <param name="args">ResolveSourceEventArgs</param>
#pragma warning disable RETURNTYPE
        protected override void OnResolveSource(ResolveSourceEventArgs args)
        {
            // The .NET payload is always downloaded. The assignment on the next line runs
            // afterwards, so its result takes precedence.
            if (!string.IsNullOrEmpty(args.PayloadId) && args.PayloadId.StartsWith("NetFx46Redist", StringComparison.Ordinal))
            {
                args.Result = Result.Download;
            }

            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);

            base.OnResolveSource(args);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which called when a payload cache acquisition has started
        /// </summary>
        /// <param name="args">CacheAcquireBeginEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnCacheAcquireBegin(CacheAcquireBeginEventArgs args)
        {
            // Ignore the event completely if we're not installing
            if (this.GetBootstrapperInternalState().Equals("Install", StringComparison.Ordinal))
            {
                this._window.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (ThreadStart)(() =>
                        {
                            // Only a Download of the .NET package switches the progress text. A
                            // copy that is already cached shows no download state.
                            if (args.PackageOrContainerId.Equals("NetFx46Redist", StringComparison.Ordinal) && args.Operation == CacheOperation.Download)
                            {
                                this._window.ViewModel.ProgressVM.ProgressState = ProgressState.DownloadDotNet;
                                this._window.ViewModel.ProgressVM.StartFakeProgressTimerIfNecessary();
                            }
                        }));
            }

            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which called with payload cache acquisition has progressed
        /// </summary>
        /// <param name="args">CacheAcquireProgressEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnCacheAcquireProgress(CacheAcquireProgressEventArgs args)
        {
            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which called when payload cache acquisition is complete
        /// </summary>
        /// <param name="args">CacheAcquireCompleteEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnCacheAcquireComplete(CacheAcquireCompleteEventArgs args)
        {
            // The .NET 4.6 downloader uses a specific error code to indicate that
            // the download was cancelled so we need to look for both cancellation
            // error  codes here. If it was not cancelled, then check for a failure.
            if (ErrorCode.ERROR_SUCCESS != (ErrorCode)args.Status
                && CamtasiaStudioBootstrapperApplication.E_ABORT != args.Status
                && ErrorCode.ERROR_INSTALL_USEREXIT != (ErrorCode)this.HRESULT_CODE(args.Status)
                && args.PackageOrContainerId.Equals("NetFx46Redist", StringComparison.Ordinal))
            {
                this._window.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (ThreadStart)(() =>
                        {
                            if (!this._window.HasError)
                            {
                                this._window.ViewModel.ErrorMessageVM.ErrorMessage = string.Format(CSBA.Properties.Resources.ErrorMessageDialog_DotNetDownloadFailed, this.GetDotNetDisplayName());
                                this._window.HasError = true;
                                this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                            }
                        }));
            }

            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Overriden method which is called when a packaged annonces that it has been completed
        /// </summary>
        /// <param name="args">CachePackageCompleteEventArgs parameter</param>
#pragma warning disable RETURNTYPE
        protected override void OnCachePackageComplete(CachePackageCompleteEventArgs args)
        {
            // WixBundleOriginalSource is the path the bundle was started from. It is empty when
            // the variable is missing.
            string originalSource = this.Engine.StringVariables.Contains(NeverTranslateNS.NeverTranslateClass.NeverTranslate("WixBundleOriginalSource")) ? this.Engine.StringVariables[NeverTranslateNS.NeverTranslateClass.NeverTranslate("WixBundleOriginalSource")] : String.Empty;

            // A low word of 2, as in 0x80070002, means file not found. The message is shown only
            // when the original source path is known and no longer exists.
            if ((int)ErrorCode.ERROR_FILE_NOT_FOUND == this.HRESULT_CODE(args.Status)
                && !string.IsNullOrEmpty(originalSource)
                && !File.Exists(originalSource))
            {
                this._window.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (ThreadStart)(() =>
                        {
                            if (!this._window.HasError)
                            {
                                this._window.ViewModel.ErrorMessageVM.ErrorCode = CSBA.Properties.Resources.ErrorMessageDialog_GenericErrorTextBlock;
                                this._window.ViewModel.ErrorMessageVM.ErrorMessage = string.Format(CSBA.Properties.Resources.ErrorMessageDialog_OriginalSourceMissing, originalSource);
                                this._window.HasError = true;
                                this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                            }
                        }));
            }

            // Notify the UI of the result (if there is a UI instance)
            args.Result = this._window.CheckForCancelMessage(args.Result);
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Method handling when the window is closed.
        /// </summary>
        /// <param name="sender">The object which is sending this message</param>
        /// <param name="e">Any events associated with windw closed</param>
        private void OnWindowClosed(object sender, System.EventArgs e)
        {
            // Closing the window always quits with 0, whatever ExitCode holds.
            this.Engine.Quit(0);
        }

        /// <summary>
        /// Overridden method which is called when shut down has completed
        /// </summary>
        /// <param name="args">ShutdownEventArgs parameter</param>
        protected override void OnShutdown(ShutdownEventArgs args)
        {
            // A restart is requested only when RestartOnExit is set. Otherwise the engine's
            // proposed result is kept.
            args.Result = this.RestartOnExit ? Result.Restart : args.Result;
            base.OnShutdown(args);
        }

        /// <summary>
        /// Gets a string value.
        /// </summary>
        /// <param name="stringName">Name of the string to retrieve from the engine</param>
        /// <returns>Returns the string value of the specified variable name</returns>
        public string GetString(string stringName)
        {
            // Returns null when there is no engine or the variable is undefined. Callers that
            // compare with "1" then read false.
            if (null != this.Engine && this.Engine.StringVariables.Contains(stringName))
            {
                return this.Engine.StringVariables[stringName];
            }

            return null;
        }

        /// <summary>
        /// Sets a string value.
        /// </summary>
        /// <param name="stringName">The string name variable to set the value</param>
        /// <param name="value">The string value to set</param>
        public void SetString(string stringName, string value)
        {
            // Writes are dropped when there is no engine.
            if (null != this.Engine)
            {
                this.Engine.StringVariables[stringName] = value;
            }
        }

        /// <summary>
        /// Repair the application
        /// </summary>
        public void Repair()
        {
            this.Engine?.Plan(LaunchAction.Repair);
        }

        /// <summary>
        /// Uninstall the application
        /// </summary>
        public void Uninstall()
        {
            this.Engine?.Plan(LaunchAction.Uninstall);
        }

        /// <summary>
        /// Modify the application
        /// </summary>
        public void Modify()
        {
            this.Engine?.Plan(LaunchAction.Modify);
        }

        /// <summary>
        /// Install the application
        /// </summary>
        public void Install()
        {
            // Plan only starts planning. Apply is started from OnPlanComplete once planning
            // succeeds.
            this.Engine?.Plan(LaunchAction.Install);
        }

        /// <summary>
        /// Cancel the application
        /// </summary>
        /// <returns>boolean representing if cancel occurred or not</returns>
        public bool Cancel()
        {
            return this._window.ShowCancelWindow();
        }

        /// <summary>
        /// Check if Camtasia is currently running
        /// </summary>
        /// <returns>boolean indiciating camtasia is running</returns>
        public bool CheckCamtasiaRunning()
        {
#pragma warning disable LOCTEST
            // Written from the calling thread. VerifyBlockingApplications later reads this value
            // on the UI thread. The method returns true when anything is blocking.
            this._window.ViewModel.CSIsRunningVM.BlockingApplications = CamtasiaRunningHelper.DetectCamtasia();

            if (this._window.ViewModel.CSIsRunningVM.BlockingApplications != BlockingApplications.None)
            {
                this._window.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (ThreadStart)(() =>
                        {
                            this._window.ViewModel.CurrentInstallState = InstallState.CSIsRunning;
                        }));
            }
#pragma warning restore LOCTEST

            return (BlockingApplications.None != this._window.ViewModel.CSIsRunningVM.BlockingApplications);
        }

        /// <summary>
        /// Exit the application
        /// </summary>
        /// <param name="exitCode">exitcode value to be passed along to engine</param>
        public void Exit(int exitCode)
        {
            this.Engine?.Quit(exitCode);
        }

        /// <summary>
        /// Gets the desired program files path
        /// </summary>
        /// <returns>returns the program files directory location to place application</returns>
        public string DesiredProgramFilesPath()
        {
            // ProgramFiles6432Folder is the Burn built-in that points to the 64-bit Program Files
            // on 64-bit Windows.
            return this.GetString("ProgramFiles6432Folder");
        }

        /// <summary>
        /// Gets the installation size
        /// </summary>
        /// <param name="lInstallSize">long representing installation size</param>
        public void GetInstallationSize(ref long lInstallSize)
        {
            lInstallSize = this._bootstrapperApplicationData.GetInstallationSize();
        }

        /// <summary>
        /// Handles checking if powerpoint feature is enabled
        /// </summary>
        /// <returns>boolean indicating if powerpoint feature is installed</returns>
        public bool IsPowerPointFeatureEnabled()
        {
            // An unset variable compares unequal to "0", so the add-in counts as enabled by
            // default.
            return 0 != string.Compare(this.GetString("SOLVOFEN_FEATURE_POWER_POINT_ADD_IN"), NeverTranslateNS.NeverTranslateClass.NeverTranslate("0"));
        }

        /// <summary>
        /// Handles setting the powerpoint feature as installed
        /// </summary>
        /// <param name="enabled">boolean indicating if powerpoint feature is installed</param>
        public void SetPowerPointFeatureEnabled(bool enabled)
        {
            this.SetString("SOLVOFEN_FEATURE_POWER_POINT_ADD_IN", enabled ? NeverTranslateNS.NeverTranslateClass.NeverTranslate("1") : NeverTranslateNS.NeverTranslateClass.NeverTranslate("0"));
        }

        /// <summary>
        /// Gets the directory where application will be installed once burn has finished
        /// </summary>
        /// <returns>string representing installation director</returns>
        public string GetInstallDir()
        {
            // FormatString expands any [Variable] references in the stored path.
            return this.Engine.FormatString(this.GetString("INSTALLDIR"));
        }

        /// <summary>
        /// Sets the directory where application will be installed once burn is finished
        /// </summary>
        /// <param name="installLocation">string location of the installation directory of application</param>
        public void SetInstallDir(string installLocation)
        {
            this.SetString("INSTALLDIR", installLocation);
        }

        /// <summary>
        /// Gets a boolean if the application should create a desktop shorcut on install
        /// </summary>
        /// <returns>boolean that represents whether to create a desktop shortcut or not</returns>
        public bool GetCreateDesktopShortcut()
        {
            // Only "1" means yes, so an unset variable means no shortcut. The start and media
            // library getters below follow the same rule.
            return this.GetString("SOLVOFEN_DESKTOP_LINK") == NeverTranslateNS.NeverTranslateClass.NeverTranslate("1");
        }

        /// <summary>
        /// Sets a boolean to determine if application will create a desktop shortcut
        /// on install
        /// </summary>
        /// <param name="createDesktopShortcut">boolean indicating if a desktop shortcut should be created</param>
        public void SetCreateDesktopShortcut(bool createDesktopShortcut)
        {
            this.SetString("SOLVOFEN_DESKTOP_LINK", createDesktopShortcut ? NeverTranslateNS.NeverTranslateClass.NeverTranslate("1") : NeverTranslateNS.NeverTranslateClass.NeverTranslate("0"));
        }

        /// <summary>
        /// Gets the boolean that allows you to determine if the application should start or not
        /// </summary>
        /// <returns>boolean indicating whether application should start or not</returns>
        public bool GetStartCamtasia()
        {
            return this.GetString("SOLVOFEN_START_NOW") == NeverTranslateNS.NeverTranslateClass.NeverTranslate("1");
        }

        /// <summary>
        /// Sets a boolean to determine if application should start or not
        /// </summary>
        /// <param name="startCamtasia">boolean indicating whether application should start or not</param>
        public void SetStartCamtasia(bool startCamtasia)
        {
            this.SetString("SOLVOFEN_START_NOW", startCamtasia ? NeverTranslateNS.NeverTranslateClass.NeverTranslate("1") : NeverTranslateNS.NeverTranslateClass.NeverTranslate("0"));
        }

        /// <summary>
        /// Gets a boolean for whether the media library should be installed
        /// </summary>
        /// <returns>boolean indicating if media library should be installed</returns>
        public bool GetInstallLibrary()
        {
            return this.GetString("SOLVOFEN_INST_MEDIA_LIBRARY") == NeverTranslateNS.NeverTranslateClass.NeverTranslate("1");
        }

        /// <summary>
        /// Sets a boolean for whether the media library should be installed
        /// </summary>
        /// <param name="installLibrary">boolean indicating if media library should be installed</param>
        public void SetInstallLibrary(bool installLibrary)
        {
            this.SetString("SOLVOFEN_INST_MEDIA_LIBRARY", installLibrary ? NeverTranslateNS.NeverTranslateClass.NeverTranslate("1") : NeverTranslateNS.NeverTranslateClass.NeverTranslate("0"));
        }

        /// <summary>
        /// Gets a boolean for whether the media library should be kept or not
        /// </summary>
        /// <returns>boolean indicating if media library should be kept on uninstall or not</returns>
        public bool GetKeepLibrary()
        {
            // Compares with != "0", so unlike the other flags an unset variable means keep the
            // library.
            return this.GetString("SOLVOFEN_KEEP_LIBRARY") != NeverTranslateNS.NeverTranslateClass.NeverTranslate("0");
        }

        /// <summary>
        /// Sets a boolean for whether the media library should be kept or not
        /// </summary>
        /// <param name="keepLibrary">boolean indicating if media library should be kept on uninstall or not</param>
        public void SetKeepLibrary(bool keepLibrary)
        {
            this.SetString("SOLVOFEN_KEEP_LIBRARY", keepLibrary ? NeverTranslateNS.NeverTranslateClass.NeverTranslate("1") : NeverTranslateNS.NeverTranslateClass.NeverTranslate("0"));
        }

        /// <summary>
        /// Sets the internal state of the application
        /// </summary>
        /// <param name="state">The string representing the state setting</param>
        public void SetBootstrapperInternalState(string state)
        {
            this.SetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE", state);
        }

        /// <summary>
        /// gets the internal state of the application
        /// </summary>
        /// <returns>string which represents the state of the application</returns>
        public string GetBootstrapperInternalState()
        {
            return this.GetString("SOLVOFEN_BOOTSTRAPPER_INTERNAL_STATE");
        }

        /// <summary>
        /// Check if a a reboot is required
        /// </summary>
        /// <returns>boolean indicating whether application requires a reboot or not</returns>
        public bool RequiresRestart()
        {
            return this.IsRestartRequired;
        }

        /// <summary>
        /// Sets whether the application should begin a restart when it exits
        /// </summary>
        /// <param name="shouldRestart">A boolean indicating if application should restart or not</param>
        public void SetShouldRestartOnExit(bool shouldRestart)
        {
            this.RestartOnExit = shouldRestart;
        }

        /// <summary>
        /// Gets the .NET display name from the Bootstrapper application data
        /// </summary>
        /// <returns>Returns the display name of the .NET version in the BootstrapperApplicationData.xml</returns>
        public string GetDotNetDisplayName()
        {
            return this._bootstrapperApplicationData.GetDotNetPackageDisplayName();
        }

#pragma warning disable RETURNTYPE
        private bool VerifyLaunchConditions()
        {
            foreach (BalCondition condition in this._bootstrapperApplicationData.LaunchConditions)
            {
                // Conditions are evaluated in the order the application data lists them. The first
                // failure ends the loop.
                if (!this.Engine.EvaluateCondition(condition.Condition))
                {
                    if (!this._isQuietInstall)
                    {
                        this._window.Dispatcher.BeginInvoke(
                            DispatcherPriority.Background,
                            (ThreadStart)(() =>
                            {
                                this._window.HasError = true;
                                // FormatString expands variables in the condition's message before
                                // it is shown.
                                this._window.ViewModel.ErrorMessageVM.ErrorMessage = this.Engine.FormatString(condition.Message);
                                this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                            }));
                    }
                    else
                    {
                        this.Engine.Log(LogLevel.Verbose, NeverTranslateNS.NeverTranslateClass.NeverTranslate(string.Format("#@# Launch Condition not met, {0}: '{1}', {2}: '{3}' #@#", "Condition", condition.Condition, "Message", this.Engine.FormatString(condition.Message))));
                        this.Engine.Quit(1); // Generic error
                    }

                    return false;
                }
            }

            return true;
        }
#pragma warning restore RETURNTYPE

#pragma warning disable RETURNTYPE
        private bool VerifyExistingVersion()
        {
            string version = this.Engine.StringVariables.Contains("WixBundleVersion") ? this.Engine.StringVariables["WixBundleVersion"] : string.Empty;
            // An empty or missing WixBundleVersion skips the check.
            Version wixBundleVersion = string.IsNullOrEmpty(version) ? null : new Version(UpgradeUtil.NormalizeVersion(version));

            if (null == wixBundleVersion)
            {
                return true;
            }

            // A related bundle version takes precedence over a related MSI version. With neither,
            // there is nothing to compare.
            Version detectedVersion = this._detectedRelatedBundle ?? this._detectedRelatedMSI;
            if (null == detectedVersion)
            {
                return true;
            }

            if (UpgradeUtil.IsSilentReleaseUpgrade(detectedVersion, wixBundleVersion))
            {
                if (!this._isQuietInstall)
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() =>
                            {
                                this._window.HasError = true;
                                this._window.ViewModel.ErrorMessageVM.ErrorMessage = string.Format(CSBA.Properties.Resources.ErrorMessageDialog_UninstallRequiredTextBlock, UpgradeUtil.GetMajorMinorVersionString(detectedVersion));
                                this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                            }));
                }
                else
                {
                    this.Engine.Log(LogLevel.Verbose, NeverTranslateNS.NeverTranslateClass.NeverTranslate(string.Format("#@# Incompatible existing version detected: {0}: {1}, Detected Version: {2} #@#", "WixBundleVersion", version, detectedVersion)));
                    this.Engine.Quit(1); // Generic error
                }

                return false;
            }

            return true;
        }
#pragma warning restore RETURNTYPE

#pragma warning disable RETURNTYPE
        private bool VerifyDowngrade()
        {
            // A downgrade is blocked only for an Install launch. Uninstall, Repair and Modify go
            // ahead even when a downgrade was detected.
            if (this.Command.Action != LaunchAction.Install)
            {
                return true;
            }

            if (this._isDowngrade)
            {
                if (!this._isQuietInstall)
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() =>
                            {
                                this._window.HasError = true;
                                this._window.ViewModel.ErrorMessageVM.ErrorMessage = string.Format(CSBA.Properties.Resources.ErrorMessageDialog_Downgrade, "Camtasia 9");
                                this._window.ViewModel.CurrentInstallState = InstallState.ErrorMessage;
                            }));
                }
                else
                {
                    this.Engine.Log(LogLevel.Verbose, NeverTranslateNS.NeverTranslateClass.NeverTranslate("#@# Unsupported Downgrade Detected #@#"));
                    this.Engine.Quit(1); // Generic error
                }

                return false;
            }

            return true;
        }
#pragma warning restore RETURNTYPE

#pragma warning disable RETURNTYPE
        private bool VerifyBlockingApplications()
        {
            bool bBlocking = false;

            // Invoke is needed because the answer must be known here before deciding, and the view
            // model belongs to the UI thread. The value is whatever the running check method above
            // last stored; this method does not run detection itself.
            this._window.Dispatcher.Invoke(
                DispatcherPriority.Background,
                (ThreadStart)(() =>
                    {
#pragma warning disable LOCTEST
                        bBlocking = BlockingApplications.None != this._window.ViewModel.CSIsRunningVM.BlockingApplications;
#pragma warning restore LOCTEST
                    }));

            if (bBlocking)
            {
                if (!this._isQuietInstall)
                {
                    this._window.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (ThreadStart)(() => this._window.ViewModel.CurrentInstallState = InstallState.CSIsRunning));
                }
                else
                {
                    this.Engine.Log(LogLevel.Verbose, NeverTranslateNS.NeverTranslateClass.NeverTranslate("#@# Camtasia is open #@#"));
                    this.Engine.Quit(1); // Generic error
                }

                return false;
            }

            return true;
        }
#pragma warning restore RETURNTYPE

        /// <summary>
        /// Passes the command line args to the engine
        /// </summary>
        private void PassCommandLineArgs()
        {
#pragma warning disable VARNA
            var stringVariables = this.Engine.StringVariables;
            var numericVariables = this.Engine.NumericVariables;
            long numericValue;

            // The query is lazy, so each argument is logged and split only as the foreach below
            // walks it. Only arguments with exactly one '=' and a non-empty name and value
            // survive: "A=b" is kept, while "A=" and "A=b=c" are dropped.
            IEnumerable<KeyValuePair<string, string>> VariableMap = this.Command.GetCommandLineArgs()
                .Select(x =>
                    {
                        this.Engine.Log(LogLevel.Verbose, NeverTranslateNS.NeverTranslateClass.NeverTranslate(string.Format("#@# CommandLineArg: {0} #@#", x)));
                        string[] parts = x.Split('=');
                        if (parts.Count() == 2)
                        {
                            return new KeyValuePair<string, string>(parts[0], parts[1]);
                        }

                        return new KeyValuePair<string, string>(string.Empty, string.Empty);
                    })
                .Where(x => !string.IsNullOrEmpty(x.Key) && !string.IsNullOrEmpty(x.Value));

            foreach (KeyValuePair<string, string> pair in VariableMap)
            {
                // Only variables the engine already defines are overwritten. A string variable
                // wins over a numeric one of the same name. A numeric one also needs a value that
                // parses as long.
                if (stringVariables.Contains(pair.Key))
                {
                    stringVariables[pair.Key] = pair.Value;
                }
                else if (numericVariables.Contains(pair.Key) && long.TryParse(pair.Value, out numericValue))
                {
                    numericVariables[pair.Key] = numericValue;
                }
                else
                {
                    this.Engine.Log(LogLevel.Verbose, NeverTranslateNS.NeverTranslateClass.NeverTranslate(string.Format("#@# Ignoring unknown argument: {0}={1} #@#", pair.Key, pair.Value)));
                }
            }
#pragma warning restore VARNA
        }

        /// <summary>
        /// Propagates command line features using the command line switches to the property
        /// fields for later evaluation in planning.
        /// </summary>
        private void PropagateCommandLineFeatureSwitchesToFeatureProperties()
        {
            this.SetPowerPointFeatureEnabled(this.GetString("SOLVOFEN_INST_PP_ADDIN") == NeverTranslateNS.NeverTranslateClass.NeverTranslate("1"));
        }

        /// <summary>
        /// Initializes the UI based on the values/properties currently passed in
        /// during start up which affect the UI state.
        /// </summary>
        private void InitializeUIBasedOnProperties()
        {
            this._window.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (ThreadStart)(() => this._window.ViewModel.Initialize()));
        }
    }
}
