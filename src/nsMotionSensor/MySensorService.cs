/*
 * Runs a foreground Android service that reads the linear-acceleration sensor at its fastest rate
 * and keeps the newest samples of each axis in fixed-length queues. The sensor callback zeroes
 * small values, updates a smoothed sampling period under _syncLock and pushes each axis into its
 * queue. One timer copies the queues into index-versus-value chart points. Another windows and
 * transforms them into a combined amplitude spectrum and periodically adds a vibration dose value
 * to a running total and a history queue. OnStartCommand sets all of this up, and
 * unRegisterAccListener stops the timers, wake lock and listener.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Hardware;
using Android.Runtime;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;                         // for Thread used by the fft task
using System.Timers;
using MyUtils;
using OxyPlot;

namespace nsMotionSensor
{
    [Service(Enabled = true, Label = "MySensorService", Name = "nsMotionSensor.MySensorService")]
    public class MySensorService : Service, ISensorEventListener
    {
        /// <summary>
        /// Used both as the log tag and as the wake lock tag.
        /// </summary>
        readonly string tag = "MySensorService";
        SensorManager _sensorManager;
        ServiceBinder binder;
        /// <summary>
        /// Latest calibrated acceleration per axis, written by OnSensorChanged and read by bound
        /// clients.
        /// </summary>
        public float AccelX { get; set; }
        public float AccelY { get; set; }
        public float AccelZ { get; set; }

        // for calculating dt
        private long mLastSensorEventTimestamp;
        /// <summary>
        /// Accumulates time across FFT runs and is only stopped and reset once it passes one
        /// window's duration, so it paces when a dose value is added.
        /// </summary>
        readonly Stopwatch mClock = Stopwatch.StartNew();
        readonly Stopwatch mClockSensor = Stopwatch.StartNew();

        // calculating average sampling time
        double tnow = 0, tprev = 0, dtavg_ms = 0;

        // fft input buffers
        public ConcurrentQueue<double> accelXQueue;
        public ConcurrentQueue<double> accelYQueue;
        public ConcurrentQueue<double> accelZQueue;
        /// <summary>
        /// Work buffers for the FFT thread; run transforms them in place, so they are rewritten on
        /// every pass.
        /// </summary>
        private double[] rex = new double[MyApp.Nfft];
        private double[] rey = new double[MyApp.Nfft];
        private double[] rez = new double[MyApp.Nfft];
        private double[] imx = new double[MyApp.Nfft];
        private double[] imy = new double[MyApp.Nfft];
        private double[] imz = new double[MyApp.Nfft];
        /// <summary>
        /// Stays all zeros and is copied over the imaginary buffers before each transform, because
        /// the previous transform left its output there.
        /// </summary>
        private double[] im0 = new double[MyApp.Nfft];
        /// <summary>
        /// Only the first half of the bins is kept, since the input is real and the upper half
        /// mirrors it.
        /// </summary>
        readonly int n2 = MyApp.Nfft/2;

        /// <summary>
        /// Rolling history of (minutes, running dose) points, capped at Nfft entries.
        /// </summary>
        public ConcurrentQueue<DataPoint> vdvQueue;
        private double[] amp;
        /// <summary>
        /// Chart copies of the sample queues: the x value is the sample's position in the queue,
        /// oldest first.
        /// </summary>
        public DataPoint[] rawx = new DataPoint[MyApp.Nfft];
        public DataPoint[] rawy = new DataPoint[MyApp.Nfft];
        public DataPoint[] rawz = new DataPoint[MyApp.Nfft];
        /// <summary>
        /// Spectrum points (frequency in Hz, combined amplitude) rebuilt on each FFT pass.
        /// </summary>
        public DataPoint[] mMagx;

        private double vdvUpTime { get; set; }      // unit in minutes, vdv start time
        /// <summary>
        /// Running dose total, increased by the FFT thread and cleared by resetVDV.
        /// </summary>
        public double VdvSum { get; set; }

        private MyUtils.FFT2 myFFT;
        private double fs = 0; // sampling rate, computed as 1/Dt

        private System.Timers.Timer timer_fft;
        private System.Timers.Timer timer_raw;
        /// <summary>
        /// Partial wake lock that keeps the CPU running so sensor events and timers continue with
        /// the screen off.
        /// </summary>
        private PowerManager.WakeLock wakeLock;

        public override IBinder OnBind(Intent intent)
        {
            // A new binder is created on every bind, each holding this service instance.
            binder = new ServiceBinder(this);
            return binder;
        }

        // sc: keep the sensor service running at background
        public override StartCommandResult OnStartCommand(Android.Content.Intent intent,
                                        StartCommandFlags flags, int startId)
        {
            Intent notificationIntent = new Intent(this, typeof(MySensorMainActivity));
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0,
                          notificationIntent, PendingIntentFlags.UpdateCurrent);
            // see http://forums.xamarin.com/discussion/17329/android-notification-when-service-is-running
            Notification notification = new Notification.Builder(Application.Context)
                                                    .SetContentIntent(pendingIntent)
                                                    .SetContentTitle("Motion Sensor")
                                                    .SetContentText("sensor service running")
                                                    .SetSmallIcon(Resource.Drawable.ic_stat)
                                                    .Build();
            // Promotes the service to the foreground with this notification so the system is less
            // likely to stop it while sampling.
            StartForeground(64, notification);

            _sensorManager = (SensorManager)GetSystemService(Context.SensorService);
            _sensorManager.RegisterListener(this,
                            _sensorManager.GetDefaultSensor(SensorType.LinearAcceleration), SensorDelay.Fastest);
            
            setupPushRawTimerEvent();
            setupFFTTimerEvent();

            rex = new double[MyApp.Nfft];
            rey = new double[MyApp.Nfft];
            rez = new double[MyApp.Nfft];
            imx = new double[MyApp.Nfft];
            imy = new double[MyApp.Nfft];
            imz = new double[MyApp.Nfft];
            im0 = new double[MyApp.Nfft];
            amp = new double[n2];
            mMagx = new DataPoint[n2];

            VdvSum = 0;
            // All three queues start with Nfft zeros from a fresh array, so they are full from the
            // first sample and every push drops the oldest value.
            accelXQueue = new ConcurrentQueue<double>(rex);
            accelYQueue = new ConcurrentQueue<double>(rex);
            accelZQueue = new ConcurrentQueue<double>(rex);
            // Prefilled with Nfft default points, so the dose history is full from the start as
            // well.
            vdvQueue = new ConcurrentQueue<DataPoint>(new DataPoint[MyApp.Nfft]);

            myFFT = new MyUtils.FFT2(MyApp.logN);

            for (int i = 0; i < MyApp.Nfft; i++)
            {
                im0[i] = 0;
            }

            PowerManager pm = (PowerManager)GetSystemService(PowerService);
            wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, tag);
            // Held until unRegisterAccListener releases it.
            wakeLock.Acquire();

            // Sticky asks the system to restart the service after it is killed.
            return StartCommandResult.Sticky;
        }

        public void OnAccuracyChanged(Sensor sensor, [Android.Runtime.GeneratedEnum] Android.Hardware.SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            tprev = tnow;
            lock (_syncLock)
            {
                // Sensor timestamps are in nanoseconds, so multiplying by 1e-6 gives milliseconds.
                tnow = e.Timestamp * 1e-6;      // in unit millisecond
                AccelX = getCalibrated(e.Values[0]);
                AccelY = getCalibrated(e.Values[1]);
                AccelZ = getCalibrated(e.Values[2]);
                // Each event moves the average halfway toward the newest interval: an average of 4
                // ms and a new 6 ms gap give 5 ms. The first event's gap is the whole timestamp,
                // and that error halves on each later event.
                dtavg_ms = 0.5 * (dtavg_ms + (tnow - tprev));       // one time-constant low-pass filter
            }
            pushnow(AccelX, ref accelXQueue);
            pushnow(AccelY, ref accelYQueue);
            pushnow(AccelZ, ref accelZQueue);
        }

        void pushnow(float ax, ref ConcurrentQueue<double> laxd)
        {
            // Keeps each queue at no more than Nfft values. When it is full the oldest value is
            // removed before the new one is added, so the count never exceeds Nfft.
            if (laxd.Count < MyApp.Nfft)
            {
                laxd.Enqueue(ax);
            }
            else
            {
                double dumpVal;
                laxd.TryDequeue(out dumpVal);
                laxd.Enqueue(ax);
            }
        }

        private void setupFFTTimerEvent()
        {
            if (timer_fft == null)
            {
                timer_fft = new System.Timers.Timer();
                // Elapsed runs on a thread-pool thread, so these handlers run alongside the sensor
                // callback.
                timer_fft.Interval = MyApp.fftUpdateTime;
                timer_fft.Elapsed += new System.Timers.ElapsedEventHandler(OnfftTimedEvent);
                timer_fft.AutoReset = true;
                timer_fft.Enabled = true;
            }
            // The stopwatch starts running at construction; stopping and resetting it here makes
            // the first FFT pass begin timing from zero.
            if (mClock.IsRunning)
            {
                mClock.Stop();
                mClock.Reset();
            }
        }

        private void setupPushRawTimerEvent()
        {
            if (timer_raw == null)
            {
                timer_raw = new System.Timers.Timer();
                timer_raw.Interval = MyApp.chartUpdateTime_raw;
                timer_raw.Elapsed += new System.Timers.ElapsedEventHandler(OnRawCopyEvent);
                timer_raw.AutoReset = true;
                timer_raw.Enabled = true;
            }
        }

        private void OnRawCopyEvent(Object sender, ElapsedEventArgs e)
        {
            // Enumerating a ConcurrentQueue walks a snapshot, so sensor pushes during the copy do
            // not disturb it.
            ToSeriesPointArray(ref rawx, accelXQueue);
            ToSeriesPointArray(ref rawy, accelYQueue);
            ToSeriesPointArray(ref rawz, accelZQueue);
        }

        // http://stackoverflow.com/questions/29685793/c-net-threadsafe-superfast-fixed-size-queue
        // (avoid using) a concurrent bag
        private void OnfftTimedEvent(Object sender, ElapsedEventArgs e)
        {
            // Each tick starts a new thread; one that comes while the previous FFT still runs is
            // skipped, so no two threads share the buffers and mClock.
            new Thread(new ThreadStart(() => {
                if (!Monitor.TryEnter(_fftLock))
                {
                    return;
                }
                // Start has no effect while the stopwatch is already running, so elapsed time
                // keeps accumulating across passes until the reset below.
                mClock.Start();

                copyAsArrayWithHanning(ref rex, accelXQueue);
                copyAsArrayWithHanning(ref rey, accelYQueue);
                copyAsArrayWithHanning(ref rez, accelZQueue);

                im0.CopyTo(imx, 0);
                im0.CopyTo(imy, 0);
                im0.CopyTo(imz, 0);

                myFFT.run(ref rex, ref imx, false);
                myFFT.run(ref rey, ref imy, false);
                myFFT.run(ref rez, ref imz, false);

                long upTime;
                lock (_syncLock)
                {
                    // One window lasts Nfft times the average period: with 256 samples at 5 ms,
                    // that is 1280 ms.
                    upTime = (long)(MyApp.Nfft * dtavg_ms);      // in milliseconds
                    // The rate is the reciprocal of the period: 5 ms gives 200 Hz.
                    fs = (float)(1000.0 / dtavg_ms);          // convert a ms cycle to rate frequency
                }

                for (int i = 0; i < n2; i++)
                {
                    // Bin i sits at i·fs/Nfft Hz: at 200 Hz with 256 points, bin 1 is about 0.78
                    // Hz.
                    double freq = i * fs / MyApp.Nfft;
                    // MyMath.Mag combines the three axes' real and imaginary parts into one value,
                    // and 2/Nfft scales it to a one-sided amplitude.
                    amp[i] = 2.0 / MyApp.Nfft * MyMath.Mag(new double[] { rex[i], rey[i], rez[i], imx[i], imy[i], imz[i] });
                    mMagx[i] = new DataPoint(freq, amp[i]);
                }

                // A dose value is added at most once per window duration of accumulated FFT time.
                // The stopwatch is then reset, and the elapsed minutes are added to the history's
                // time axis.
                if (mClock.ElapsedMilliseconds > upTime)
                {
                    double avdt = VibrationIso2631.Iso2631.fVDV_opt1(amp, fs);
                    VdvSum += avdt;
                    vdvUpTime += mClock.ElapsedMilliseconds / 60000.0;   // unit in minutes
                    if (vdvQueue.Count < MyApp.Nfft)
                    {
                        vdvQueue.Enqueue(new DataPoint(vdvUpTime, VdvSum));
                    }
                    else
                    {
                        DataPoint dumpVal;
                        vdvQueue.TryDequeue(out dumpVal);
                        vdvQueue.Enqueue(new DataPoint(vdvUpTime, VdvSum));
                    }
                    mClock.Stop();          // lower priority task stop mClock, 
                    mClock.Reset();
                }
                Monitor.Exit(_fftLock);
            })).Start();
        }

        /// <summary>
        /// Copies the samples with the periodic Hann window applied.
        /// </summary>
        public void copyAsArrayWithHanning(ref double[] re, ConcurrentQueue<double> list)
        {
            int i = 0;
            foreach (double val in list)
            {
                // The window weight depends on the sample's position, with index 0 being the
                // oldest sample in the queue.
                re[i] = val * MyMath.fhanning(i, MyApp.Nfft);
                i++;
            }
        }

        public void ToSeriesPointArray(ref DataPoint[] re, ConcurrentQueue<double> list)
        {
            int i = 0;
            foreach (double val in list)
            {
                re[i] = new DataPoint(i, val);
                i++;
            }
        }

        private float getCalibrated(float a)
        {
            // Values whose magnitude does not exceed MyApp.noise become zero; for example, a noise
            // level of 0.05 turns 0.03 into 0 and leaves 0.08 unchanged.
            if (Math.Abs(a) > MyApp.noise)
            {
                return a;
            }
            else
            {
                return 0;
            }
        }

        public String getAvgSamplingTime()
        {
            // The period is printed with the default two decimal places.
            return String.Format("sampling period ={0:f} ms", dtavg_ms);
            
        }

        private static readonly object _syncLock = new object();
        private readonly object _fftLock = new object();
        public void unRegisterAccListener()
        {
            if (timer_raw != null)          // dispose the main ui timer, must check timer at serice level.
            {
                timer_raw.Stop();
                timer_raw.Dispose();
            }
            if (timer_fft != null)
            {
                util.logd(tag, "fft timer shutdown...");
                // Removing the handler keeps any tick already queued from starting another FFT
                // thread after shutdown.
                timer_fft.Elapsed -= OnfftTimedEvent;
                timer_fft.Stop();
                timer_fft.Dispose();
            }

            if (mClock.IsRunning)
            {
                mClock.Stop();
                mClock.Reset();         // the FFT timer will be held off till this reset
            }
            // Releases the wake lock taken in OnStartCommand; after this and unregistering the
            // listener, no new samples arrive.
            wakeLock.Release();
            _sensorManager.UnregisterListener(this);
            util.logd(tag, "sensor listener and wakelock relased.");

        }

        public void resetVDV()
        {
            // Reset holds the same lock as the sensor handler and clears the dose total too.
            lock (_syncLock)
            {
                VdvSum = 0;
                vdvUpTime = 0;
                mClock.Reset();
                // A fresh queue prefilled with Nfft default points replaces the old one rather
                // than clearing it.
                vdvQueue = new ConcurrentQueue<DataPoint>(new DataPoint[MyApp.Nfft]);
            }
        }
    }
}
