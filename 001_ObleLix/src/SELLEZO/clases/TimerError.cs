/*
 * Raises FireEventError(true) once when more than 5000 ms pass without a call to unsetErrorTimer,
 * checking on a 700 ms timer. setProcessEnabled(true) stamps the start time and enables the timer.
 * Turning the process off makes the next tick stop the timer without raising anything. Nothing is
 * signalled while time remains.
 */
using System;
using System.Timers;

namespace SELLEZO.clases
{
    class TimerError
    {

        Timer timer;
        private bool timerStarted;
        private int TimeCounterforError;
        private int TIME4ERROR = 5000;

        private object locker = new object();

        internal TimerError()
        {
            createTimer();
        }


        protected void createTimer()
        {
            timer = new System.Timers.Timer();
            timer.Interval = 700;
            timer.Elapsed += Timer_Tick;
        }

        internal void setProcessEnabled(bool _start)
        {
            timerStarted = _start;

            if (_start)
            {
                TimeCounterforError = Environment.TickCount;
                timer.Enabled = true;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (timerStarted)
            {
                if (IsTimeToError())
                {
                    // The timer is stopped before the event is raised, so the error is raised once
                    // for each start.
                    timer.Stop();
                    FireEventError?.Invoke(true);
                }


            }
            else
            {

                timer.Stop();
            }


        }


        protected bool IsTimeToError()
        {
            lock (locker)
            {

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

        //###############################################################
        // Eventos Externos - Suscribirse para obtenerlos
        //###############################################################

        internal event EventError FireEventError;
        /// <summary>
        /// Handlers run on the timer's thread pool callback, not on the UI thread.
        /// </summary>
        internal delegate void EventError(bool _error);

    }
}
