/*
 * Watches for a stalled operation by polling every 700 ms and reporting a state code to an
 * optional listener. setProcessEnabled(true) stamps the start time and enables the timer, and each
 * unsetErrorTimer call pushes the deadline back. While the process is enabled and less than 5000
 * ms have passed since the stamp, each tick reports PROCESSING. Past that it reports ERROR, or
 * STOPPED once the process is disabled, and stops the timer.
 */
using System;
using System.Timers;
using Xamarin.Forms;

namespace DorbeZa.clases
{

    class TimeOut
    {

        Timer timer;
        private bool timerStarted;
        private int TimeCounterforError;
        /// <summary>
        /// Example: with no further unsetErrorTimer call, the tick at about 4900 ms still reports
        /// PROCESSING and the tick at about 5600 ms reports ERROR.
        /// </summary>
        private int TIME4ERROR = 5000;

        // Códigos de estado del timer
        internal const int STOPPED = 0;
        internal const int PROCESSING = 1;
        internal const int FINISHED = 2;
        internal const int STOP_NO_USB = 3;
        internal const int ERROR = -1;

        /// <summary>
        /// Guards TimeCounterforError, which callers write and the timer's Elapsed callback reads
        /// on a thread pool thread.
        /// </summary>
        private object locker = new object();

        ITimeoutListener listener;

        internal TimeOut()
        {
            createTimer();
            this.listener = null;

        }

        internal void setListener(ITimeoutListener _listener)
        {
            listener = _listener;
        }

        protected void createTimer()
        {
            timer = new System.Timers.Timer();
            timer.Interval = 700;
            timer.Elapsed += Timer_Tick;
        }

       

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (timerStarted)
            {
                if (!IsTimeToError())
                {
                    listener?.setState(PROCESSING);
                    
                }
                else
                {
                    listener?.setState(ERROR);
                    timer.Stop();
                }
            }
            else
            {
                listener?.setState(STOPPED);
                timer.Stop();
            }
        }


        protected bool IsTimeToError()
        {
            lock (locker)
            {
                
                // Subtracting the two TickCount values still gives the elapsed milliseconds when
                // the counter wraps, in C#'s default unchecked context.
                return (Environment.TickCount - TimeCounterforError) > TIME4ERROR;
            }
        }

        internal void unsetErrorTimer()
        {
            lock (locker)
            {
                TimeCounterforError = Environment.TickCount;
            }
        }

        /// <summary>
        /// Passing false only clears the flag; the timer keeps running until its next tick reports
        /// STOPPED and stops it.
        /// </summary>
        internal void setProcessEnabled(bool _start)
        {
            timerStarted = _start;

            if (_start)
            {
                unsetErrorTimer();
                timer.Enabled = true;
            }
        }




    }
}
