/*
 * Samples microphone levels from a native library about 60 times a second (a 1000/60 ≈ 16.7 ms
 * timer) and exposes their smoothed value as the RMS property, clamped to the MinRMS–MaxRMS range.
 * One shared instance is reached through Base. Callers bracket their use with AcquireReference and
 * ReleaseReference. The first acquire starts the timer and asks ForceAudioOpenCommand to open
 * audio, and the last release stops the timer, clears the samples and drops RMS to MinRMS. On each
 * tick the native call fills AudioLevels, readings other than int.MinValue go into a list trimmed
 * to the latest ten, and their average becomes RMS.
 */
using CyviVex.Controls.L10n;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows.Input;
using System;

namespace Breeze2.ViewModels
{
    public class MicRMSViewModel : ViewModel
    {
        /// <summary>
        /// Keep a singleton instance of this so that it's cheap to access everywhere
        /// it's needed whilst we're monitoring the mic.
        /// </summary>
        public static MicRMSViewModel Base
        {
            get
            {
                // Created lazily on first access. The constructor wires the tick handler, so the
                // timer is ready but idle until AcquireReference.
                if (_base == null)
                {
                    _base = new MicRMSViewModel();
                }
                return _base;
            }
        }

        public double MinRMS
        {
            get => _minRms;
            set
            {
                if (_minRms == value) return;
                _minRms = value;
                Changed();
            }
        }

        public double MaxRMS
        {
            get => _maxRms;
            set
            {
                if (_maxRms == value) return;
                _maxRms = value;
                Changed();
            }
        }

        public double RMS
        {
            get => _rms;
            private set
            {
                if (_rms == value) return;
                _rms = value;
                Changed();
            }
        }

        private double ClampRMS(double rms)
        {
            // With the defaults -70 and -10, an average of -80 becomes -70 and an average of -5
            // becomes -10.
            return Math.Min(MaxRMS, Math.Max(rms, MinRMS));
        }

        public double ShiftRMS(double min, double max)
        {
            // Maps RMS onto a span of width max - min. With the defaults, RMS -40 and a span of 0
            // to 100 gives 30 * 100 / 60 = 50.
            return (RMS - MinRMS) * (max - min) / (MaxRMS - MinRMS);            
        }

        private void Timer_Elapsed(object sender, EventArgs e)
        {
            GetAudioLevels(ref _audioLevels);
            var valueWasRead = false;
            lock (_lock)
            {
                for (int i = 0; i < _audioLevels.NumValues; ++i)
                {
                    // int.MinValue means there was no value
                    if (_audioLevels.RMSValues[i] != int.MinValue)
                    {
                        valueWasRead = true;
                        _rmsValues.Add(_audioLevels.RMSValues[i]);
                    }
                }
                // A tick with no valid reading drops the history, so RMS falls straight to MinRMS
                // instead of holding the last average.
                if (valueWasRead)
                {
                    if (_rmsValues.Count > numRMSSamples)
                    {
                        _rmsValues.RemoveRange(0, _rmsValues.Count - numRMSSamples);
                    }
                    
                    RMS = ClampRMS(_rmsValues.Average());
                }
                else
                {
                    _rmsValues.Clear();
                    RMS = MinRMS;
                }
            }
        }

        // The RMS values list is protected by a lock so that it can be cleared.



        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_get_audio_levels", CallingConvention = CallingConvention.Cdecl)]
        static extern void GetAudioLevels(ref AudioLevels al);

        private const int numRMSSamples = 10;

        public static void AcquireReference()
        {
            Base.Acquire();
        }

        private void Acquire()
        {
            // Only the 0 to 1 transition starts the timer, so nested acquires share one timer.
            // Every acquire needs a matching release for the count to return to zero and stop it.
            if (_refCount++ == 0)
            {
                _dTimer.Start();               
                ForceAudioOpenCommand?.Execute(true);
            }
        }

        public static void ReleaseReference()
        {
            Base.Release();
        }

        private void Release()
        {
            if (--_refCount == 0)
            {
                _dTimer.Stop();
                ForceAudioOpenCommand?.Execute(false);
                lock (_lock)
                {
                    _rmsValues.Clear();
                }
                RMS = MinRMS;
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct AudioLevels
        {
            public int NumValues;
            
            [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = numRMSSamples)]
            public int[] RMSValues;
        }
        static MicRMSViewModel _base = null;
        int _refCount;
        DispatcherTimer _dTimer
            = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000.0 / 60.0) };
        List<int> _rmsValues = new List<int>(numRMSSamples);
        AudioLevels _audioLevels = new AudioLevels();

        readonly object _lock = new object();

        private double _minRms = -70.0;
        private double _maxRms = -10.0;
        private double _rms;

        public ICommand ForceAudioOpenCommand;

        public MicRMSViewModel()
        {
            _dTimer.Tick += Timer_Elapsed;
        }
    }
}
