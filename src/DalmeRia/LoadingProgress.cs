/*
 * Simulates a loading percentage: a Windows Forms timer fires every 200 ms, and each tick raises
 * Progress by a step that shrinks as the value grows. The value climbs fast and then crawls toward
 * 100 on its own, without tracking any real work. Start resets it to 0 and Stop sets it to 100.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DalmeRia
{
    // loading
    internal class LoadingProgress
    {
        private static object instance;
        private Timer timer;
        public double Progress;

        /// <summary>
        /// Created lazily on first read; setting it to null makes the next read build a fresh
        /// instance.
        /// </summary>
        public static LoadingProgress Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoadingProgress();
                }

                return (LoadingProgress)instance;
            }
            set
            {
                instance = value;
            }
        }

        public LoadingProgress()
        {
            Progress = 0d;
            timer = new Timer();
            timer.Interval = 200;
            timer.Tick += new System.EventHandler(Timer_Tick);
        }

        public void Start()
        {
            timer.Enabled = true;
            Progress = 0d;
        }

        public void Stop()
        {
            timer.Enabled = false;
            Progress = 100d;
        }

        public void Timer_Tick(object sender, System.EventArgs e)
        {
            Advance();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Advance()
        {
            // From 0, two 16.2 steps reach 32.4, then 10.2 steps carry it to 73.2, 8.6 steps to
            // 90.4, and 0.2 steps to about 95. After that, 0.04 steps can pass 100 by less than
            // 0.04 before growth stops.
            if (Progress < 30d)
            {
                Progress += 16.2;
            }
            else
            {
                if (Progress < 65d)
                {
                    Progress += 10.2;
                }
                else
                {
                    if (Progress < 85d)
                    {
                        Progress += 8.6;
                    }
                    else
                    {
                        if (Progress < 95d)
                        {
                            Progress += 0.2;
                        }
                        else
                        {
                            if (Progress < 100d)
                            {
                                Progress += 0.04;
                            }
                        }
                    }
                }
            }
        }
    }
}
