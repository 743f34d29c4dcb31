/*
 * Tracks trial usage (install date, last use date, distinct days used, run count and an extra
 * counter) and stores it as a 28-byte record through Storage. State loads lazily: the first
 * property access calls init, which runs Load once, and setters, RecordRun, RollbackIncrement and
 * Reset write back through Save. IsExpired caches a clock-rollback check in LicenseState. If Load
 * finds the trial expired, it sets all counters to 32767 and the install date to the FileTime
 * epoch.
 */
using System;
using System.Text;

namespace App
{
    internal class UsageTracker
    {
        /// <summary>
        /// FileTime zero: a last-use date that no real run produces, and the install date used when
        /// state is maxed out.
        /// </summary>
        private static DateTime _dBeginOfTime = DateTime.FromFileTimeUtc(0);
        internal LicenseContext Storage;
        private DateTime _firstTime = DateTime.Now;
        /// <summary>
        /// Starting at the epoch makes the first RecordRun count today as a new day.
        /// </summary>
        private DateTime _lastTime = _dBeginOfTime;
        private int _nbBoot = 0;
        private int _nbSuccessfullReg = 0;
        private int _nbUnsuccessfullReg = 0;
        private bool _stateLoaded = false;
        internal bool DayIncremented = false;
        internal bool RunIncremented = false;
        internal int LicenseState = -1;

        public UsageTracker(LicenseContext storage)
        {
            this.Storage = storage;
        }

        private void init()
        {
            if (_stateLoaded == false)
            {
                Load();
                _stateLoaded = true;
            }
        }

        internal DateTime InstallDate { get { init(); return _firstTime; } }
        internal DateTime LastUseDate { get { init(); return _lastTime; } }
        internal int DayCount { get { init(); return _nbBoot; } set { init(); _nbBoot = value; Save(); } }
        internal int RunCount { get { init(); return _nbSuccessfullReg; } set { init(); _nbSuccessfullReg = value; Save(); } }
        /// <summary>
        /// Counts calendar days from install to today plus one, so the install day reads 1 and an
        /// install yesterday reads 2. A negative gap (install date in the future) or one over 32767
        /// reads 32767. The setter moves the install time back by the given number of days from
        /// now.
        /// </summary>
        internal int DaysSinceInstall { get { init(); var _nbDays = (DateTime.Now.Date-InstallDate.Date).Days; int nbAppSession = _nbDays >= 0 && _nbDays <= 32767 ? _nbDays + 1 : 32767; return nbAppSession; } set { init(); _firstTime = DateTime.Now.AddDays(-value); Save(); } }
        internal int ExtraCount { get { init(); return _nbUnsuccessfullReg; } set { init(); _nbUnsuccessfullReg = value; Save(); } }

        /// <summary>
        /// Reset all informations to those at first start
        /// </summary>
        public void Reset()
        {
            _firstTime = DateTime.Now;
            _lastTime = _dBeginOfTime;
            _nbBoot = 0;
            _nbSuccessfullReg = 0;
            _nbUnsuccessfullReg = 0;
            bool b = Save();
        }

        internal virtual bool Save()
        {
            byte[] state = getState_ownerPart();
            if (state != null)
            {
                Storage.Save(state);
            }
            // Returns false whether or not a record was written, so callers cannot learn the
            // outcome from it.
            return false;
        }

        private void initStateToMax()
        {
            _nbBoot = 32767;
            _nbSuccessfullReg = 32767;
            _nbUnsuccessfullReg = 32767;
            _firstTime = _dBeginOfTime;
        }

        /// <summary>
        /// Load state
        /// </summary>
        internal virtual void Load()
        {
            // Set before anything else so that init, reached through IsExpired and
            // IsClockRolledBack below, does not run Load again.
            _stateLoaded = true;
            byte[] state = null;
            try
            {
                state = Storage.Load();
            }
            catch
            {
                // A failed read leaves maxed counters in place before rethrowing, and because the
                // loaded flag is already set, later reads see those values instead of retrying.
                initStateToMax();
                throw;
            }
            if (state != null)
            {
                setState(state);
            }
            else
            {
                // With no stored record, the defaults are written at once so the next start finds
                // an install date.
                bool b = Save();
            }
            // Checked only after the state is filled, since the rollback test compares the loaded
            // dates with now.
            if (IsExpired)
            {
                initStateToMax();
            }
        }

        /// <summary>
        /// Undo the increments of the last recorded run and save
        /// </summary>
        internal void RollbackIncrement()
        {
            if (DayIncremented)
            {
                DayIncremented = false;
                _nbBoot--;
                // One day before install never equals today's date, so the next RecordRun counts
                // the day again.
                _lastTime = _firstTime.AddDays(-1);
            }
            if (RunIncremented)
            {
                RunIncremented = false;
                _nbSuccessfullReg--;
            }
            bool b = Save();
        }

        /// <summary>
        /// Add info that the application is booted
        /// </summary>
        internal void RecordRun()
        {
            if (!IsExpired)
            {
                DateTime todayTime = DateTime.Now;
                // Each flag is set only when its counter actually rose, so RollbackIncrement
                // undoes exactly this run's changes. Counters stop at 32767.
                if (_nbSuccessfullReg < 32767)
                {
                    _nbSuccessfullReg++;
                    RunIncremented = true;
                }
                // The day count rises at most once per calendar date, and the last-use time still
                // advances when that count is capped.
                if (todayTime.Date != _lastTime.Date)
                {
                    if (_nbBoot < 32767)
                    {
                        DayIncremented = true;
                        _nbBoot++;
                    }
                    _lastTime = todayTime;
                }
                bool b = Save();
            }
        }

        /// <summary>
        /// Check trial validity
        /// </summary>
        internal bool IsExpired
        {
            get
            {
                // -1 means not yet checked; the result is computed once per instance and reused,
                // so later clock changes are not seen.
                if (LicenseState == -1)
                {
                    LicenseState = IsClockRolledBack() ? 1 : 0;
                }
                return LicenseState == 1;
            }
        }

        internal bool IsClockRolledBack()
        {
            init();
            // With storage disabled, the clock is never reported as rolled back.
            if (!Storage.IsEnabled) return false;
            DateTime todayTime = DateTime.Now;
            if (_firstTime > todayTime || _lastTime > todayTime) return true;
            return false;
        }

        /// <summary>
        /// Encode the state to a byte table
        /// </summary>
		/// <returns>bytes to save</returns>
        private byte[] getState_ownerPart()
        {
            // Layout is 8 bytes install FileTime, 8 bytes last-use FileTime, then three 4-byte
            // ints (days, runs, extra): 8+8+4+4+4 = 28, in BitConverter's platform byte order.
            byte[] state = new byte[28];
            int offset = 0;
            byte[] b = BitConverter.GetBytes(_firstTime.ToFileTime());
            b.CopyTo(state, offset);
            offset += 8;
            b = BitConverter.GetBytes(_lastTime.ToFileTime());
            b.CopyTo(state, offset);
            offset += 8;
            b = BitConverter.GetBytes(_nbBoot);
            b.CopyTo(state, offset);
            offset += 4;
            b = BitConverter.GetBytes(_nbSuccessfullReg);
            b.CopyTo(state, offset);
            offset += 4;
            b = BitConverter.GetBytes(_nbUnsuccessfullReg);
            b.CopyTo(state, offset);
            offset += 4;
            return state;
        }

        /// <summary>
        /// From a bytes table, decode informations saved
        /// Warning : modifing DateTime format after a release
        /// create a break in code protection
        /// </summary>
        /// <param name="state">bytes readed</param>        
        private void setState(byte[] state)
        {
            // Reads the same layout, so it needs at least 28 bytes or BitConverter throws.
            // FromFileTime returns local time, matching the UTC conversion ToFileTime applied on
            // save.
            int offset = 0;
            long time = BitConverter.ToInt64(state, offset);
            _firstTime = DateTime.FromFileTime(time);
            offset += 8;
            time = BitConverter.ToInt64(state, offset);
            _lastTime = DateTime.FromFileTime(time);
            offset += 8;
            _nbBoot = BitConverter.ToInt32(state, offset);
            offset += 4;
            _nbSuccessfullReg = BitConverter.ToInt32(state, offset);
            offset += 4;
            _nbUnsuccessfullReg = BitConverter.ToInt32(state, offset);
            offset += 4;
        }
    }
}
