/*
 * Holds a single time/voltage sample whose setters raise PropertyChanged, so bound views refresh
 * whenever either value is reassigned.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EkgGraph
{
    /// <summary>
    /// One sample of the trace: time in seconds and voltage in millivolts, with change
    /// notification on both.
    /// </summary>
    public class Position : INotifyPropertyChanged
    {
        #region props

        private double sec;

        /// <summary>
        /// Raises the event on every assignment, even when the new value equals the old one.
        /// </summary>
        public double Sec { get { return sec; } set { sec = value; NotifyPropertyChanged(); } }

        private double _mv;

        public double MV { get { return _mv; } set { _mv = value; NotifyPropertyChanged(); } }

        public Position(double sec , double mv)
        {
            Sec = sec;
            MV = mv;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so Sec and MV report themselves.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
