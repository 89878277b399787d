/*
 * Keeps one shared frequency object. Instance creates it on the first call and returns the same
 * object afterwards. Every assignment to Freq raises OnFrequencyChange, and Omega derives the
 * angular frequency from the stored value.
 */
using System;

namespace LORVINOR
{
    // Raised by CFreqParam whenever its frequency is assigned.
    public delegate void CFreqChangeDelegate(CFreqParam sender);

    /// <summary>
    /// CFreqParam is a singleton class.
    /// </summary>
    public class CFreqParam
    {
        private static CFreqParam _object = null;
        protected double _freq = 0;
        protected static bool _oneFreqParamCreated = false;

        protected CFreqParam()
        {
            // Any construction, including one made through a derived class, replaces the shared
            // instance returned by Instance.
            _oneFreqParamCreated = true;
            _object = this;
            _freq = 0;
        }

        public static CFreqParam Instance()
        {
            if (_oneFreqParamCreated) return _object;
            return new CFreqParam();
        }

        // Events 

        public event CFreqChangeDelegate OnFrequencyChange;
        protected void fireFrequencyEvents()
        {
            if (OnFrequencyChange != null) OnFrequencyChange(this);
        }

        // Property and variable access

        public double Freq
        {
            get { return _freq; }
            set 
            { 
                // The event fires on every assignment, even when the new value equals the old one.
                _freq = value; 
                fireFrequencyEvents();
            }
        }

        public double Omega
        {
            // For example, 50 Hz gives 2·π·50 ≈ 314.16 rad/s.
            get { return (2.0 * Math.PI * _freq); }
        }
    }
}
