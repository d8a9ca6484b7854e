/*
 * Wraps Monitor.Enter and Monitor.Exit on a caller-supplied object, with a ref flag recording
 * whether this caller took the lock, so release exits the monitor only when the flag is set.
 */
using System.Threading;

namespace NORSAVAN.Lib
{
    public class AccessLock
    {
        private object lockObject;

        public AccessLock(object lockObject)
        {
            this.lockObject = lockObject;
        }

        public void LockAccess(ref bool getAccess)
        {
            Monitor.Enter(this.lockObject);
            getAccess = true;
        }


        public void ReleaseAccess(ref bool getAccess)
        {
            // A false flag makes this a no-op, and clearing the flag afterwards means a second
            // release call does nothing.
            if (getAccess)
            {
                Monitor.Exit(this.lockObject);
                getAccess = false;
            }
        }
    }
}
