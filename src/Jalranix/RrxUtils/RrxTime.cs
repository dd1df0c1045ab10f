/*
 * Measures wall-clock time between start and stop and formats the difference. Calling
 * getTimeElapsed before both have run uses default DateTime values.
 */
using System;

namespace Jalranix.RrxUtils
{
    public class RrxTime
    {
        //
        // statics
        //
        private static bool mOn = true;

        //
        // member functions
        //
        private DateTime mStartTime;
        private DateTime mEndTime;
        public RrxTime() { }

        public void start()
        {
            DateTime dt = DateTime.Now;
            mStartTime = dt; 
        }
        
        public void stop()
        {
            DateTime dt = DateTime.Now;
            mEndTime = dt;
        }
        
        public string getTimeElapsed()
        {
            TimeSpan ts = mEndTime - mStartTime;
            // Uses the minute, second and millisecond parts without padding, so 1 h 2 min 3.045 s
            // prints "time: 2:3:45".
            string str = string.Format("time: {0}:{1}:{2}", ts.Minutes, ts.Seconds, ts.Milliseconds);
            GC.KeepAlive(this);
            return  str;
           
        }
    }
}
