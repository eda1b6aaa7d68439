/*
 * Runs a supplied action in a loop on one background thread, padding each pass out to a minimum
 * period. Start stores the action and starts the thread. Stop only clears the running flag and
 * stores a callback, which the thread itself invokes after finishing the pass in progress.
 */
using System;
using System.Threading;

namespace LanraRel.Net
{
    internal sealed class NetThread
    {
        private Thread mThread;
        private bool mRunning;
        private Action mRunFunc;
        private Action mStopCB;

        public NetThread()
        {
            mRunning = false;
            mStopCB = null;
            mRunFunc = null;
            mThread = new Thread(Run);
            mThread.IsBackground = true;
        }

        public bool IsRunning
        {
            get { return mRunning; }
        }

        public void Start(Action runfunc)
        {
            mRunFunc = runfunc;
            mRunning = true;
            mThread.Start();
        }

        public void Stop(Action cb)
        {
            mStopCB = cb;
            mRunning = false;
        }

        /// <summary>
        /// Exceptions from the action are logged and the loop continues, so a failing action is
        /// retried every period until Stop is called.
        /// </summary>
        private void Run()
        {
            while (mRunning)
            {
                DateTime lastTime = DateTime.UtcNow;

                try
                {
                    if(mRunFunc != null)
                    {
                        mRunFunc();
                    }

                    ThreadSleep(lastTime);
                }
                catch (Exception e)
                {
                    NetUtility.LogError(e.ToString());
                    ThreadSleep(lastTime);
                    continue;
                }
            }

            if(mStopCB != null)
            {
                mStopCB();
                mStopCB = null;
            }

            mRunFunc = null;
        }

        /// <summary>
        /// Sleeps only for the time left in the period. With a period of 10 ms and a pass that took
        /// 3 ms, it sleeps 7 ms; a pass of 10 ms or more gets no sleep.
        /// </summary>
        private void ThreadSleep(DateTime lastTime)
        {
            TimeSpan deltaTime = DateTime.UtcNow - lastTime;

            if (deltaTime.TotalMilliseconds < GlobalDefine.NetThreadSleepTime)
            {
                Thread.Sleep((int)(GlobalDefine.NetThreadSleepTime - deltaTime.TotalMilliseconds));
            }
        }
    }
}
