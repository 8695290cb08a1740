/*
 * Holds the state of the progress panel: a current stage that maps to a display string, and a
 * percentage kept in 0–100 that only moves forward unless UseActualValue is set. Real progress
 * arrives through ExecuteProgressChanged. Before that, StartFakeProgressTimerIfNecessary can add 1
 * every 10 seconds up to 33, and the timer then tears itself down. The timer is a
 * System.Timers.Timer with no SynchronizingObject, so its ticks, and the CurrentProgress change
 * notifications they cause, run on thread-pool threads.
 */
namespace CSBA.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Timers;
    using CSBA.DataTypes;
    using CSBA.Interfaces;
    using CSBA.Properties;

    public class ProgressViewModel : PanelViewModelBase
    {
        /// <summary>
        /// Ceiling for fake progress. At 1 per 10 seconds, climbing from 0 to 33 takes 330 seconds.
        /// </summary>
        private readonly int _maxFakeProgress = 33;
        private readonly int _fakeProgressStepAmount = 1;
        private readonly TimeSpan _fakeProgressTimerInterval = TimeSpan.FromSeconds(10);
        private Timer _fakeProgressTimer;
        private ProgressState _progressState;
        private double _currentProgress;
        private Dictionary<ProgressState, string> _progressStates;

        public ProgressViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
            // The strings are built once here, so the .NET display name placed in the two DotNet
            // entries stays fixed from construction on.
            _progressStates = new Dictionary<ProgressState, string>
                             {
                                {ProgressState.Prepare, Resources.ProgressDialog_TextBox_PreparingInstallation },
                                {ProgressState.DownloadDotNet, string.Format(Resources.ProgressDialog_TextBox_DownloadingDotNet, _bootstrapper.GetDotNetDisplayName()) }, 
                                {ProgressState.InstallDotNet, string.Format(Resources.ProgressDialog_TextBox_InstallingDotNet, _bootstrapper.GetDotNetDisplayName()) }, 
                                {ProgressState.InstallCamtasia, Resources.ProgressDialog_TextBox_InstallingCamtasia }, 
                                {ProgressState.Modify, Resources.ProgressDialog_TextBox_Modifying }, 
                                {ProgressState.Repair, Resources.ProgressDialog_TextBox_Repairing }, 
                                {ProgressState.Uninstall, Resources.ProgressDialog_TextBox_Uninstalling }, 
                                {ProgressState.Cancel, Resources.ProgressDialog_TextBox_AttemptingToCancel },
                             };

        }

        public ProgressState ProgressState
        {
            get { return _progressState; }
            set 
            { 
                // ProgressStateDisplayName is computed from ProgressState, so it is announced as
                // well whenever SetProperty returns true.
                if( SetProperty( ref _progressState, value, "ProgressState" ))
                    OnPropertyChanged( "ProgressStateDisplayName" );
            }
        }

        /// <summary>
        /// When false, a lower incoming value cannot move CurrentProgress backwards.
        /// </summary>
        public bool UseActualValue { get; set; }

        public double CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                double progress = value;

                // A lower report nudges the value forward instead. With current 40 and incoming
                // 25, progress becomes 40.001. At 100, 100.001 clamps back to 100 and no
                // notification fires.
                if(progress < _currentProgress && (UseActualValue == false))
                    progress = (_currentProgress + .001);

                // Clamp only reads its ref argument and returns the bounded value, so the
                // assignment is what applies it.
                progress = Clamp( 0, ref progress, 100 );

                // The equality test keeps repeated equal values from raising notifications.
                if( _currentProgress != progress )
                {
                    _currentProgress = progress;
                    OnPropertyChanged( "CurrentProgress" );
                }
            }
        }

        public Dictionary<ProgressState, string> ProgressStates
        {
            get { return _progressStates; }
            set
            {
                _progressStates = value;
                OnPropertyChanged( "ProgressStates" );
                // A new map can change the text for the current state, so the derived name is
                // announced too.
                OnPropertyChanged( "ProgressStateDisplayName" );
            }
        }

        public string ProgressStateDisplayName
        {
            get
            {
                // A state missing from the map throws KeyNotFoundException here.
                return ProgressStates[ProgressState];
            }
        }

        public void ExecuteProgressChanged(int overallExecuteProgress)
        {
            // The int widens to double and passes through the forward-only and clamp rules of the
            // setter.
            CurrentProgress = overallExecuteProgress;
        }

        public void StartFakeProgressTimerIfNecessary()
        {
            // While a timer exists, further calls do nothing. After the timer has torn itself
            // down, a call creates a new one, and if progress is already at 33 that timer stops on
            // its first tick.
            if (_fakeProgressTimer != null)
                return;

            _fakeProgressTimer = new Timer( _fakeProgressTimerInterval.TotalMilliseconds );
            _fakeProgressTimer.AutoReset = true;

            _fakeProgressTimer.Elapsed += FakeProgressTimer_Elapsed;

            _fakeProgressTimer.Start();
        }

        private static T Clamp<T>(T nMin, ref T nValue, T nMax) where T : IComparable<T>
        {
            // First we check to see if we're less than the min
            if ( nValue.CompareTo( nMin ) < 0 )
                return nMin;
            // Then we check to see if we're greater than the max.
            else if( nValue.CompareTo( nMax ) > 0 )
                return nMax;
            // There's no check to see if MinValue is greater than MaxValue.
            return nValue;
        }

        private void FakeProgressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // If real progress has already reached the ceiling, the timer is removed without
            // touching the value.
            if ( CurrentProgress >= _maxFakeProgress )
            {
                _fakeProgressTimer.Stop();
                _fakeProgressTimer.Elapsed -= FakeProgressTimer_Elapsed;
                _fakeProgressTimer = null;
                return;
            }

            var progress = CurrentProgress + _fakeProgressStepAmount;

            // With 32.5 + 1 = 33.5, the value is capped to 33 and the timer is torn down on the
            // same tick.
            if( progress >= _maxFakeProgress )
            {
                progress = _maxFakeProgress;
                _fakeProgressTimer.Stop();
                _fakeProgressTimer.Elapsed -= FakeProgressTimer_Elapsed;
                _fakeProgressTimer = null;
            }

            CurrentProgress = progress;
        }
    }
}
