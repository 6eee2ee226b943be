/*
 * Declares the delegates and argument types for state, position and video-export notifications.
 * Every property has a private setter, so each argument object is fixed once constructed.
 */
using System;

namespace SELRABEX {
    public delegate void GalneNorStateChangedHandler(object Sender, GalneNorStateChangedArgs args);
    public class GalneNorStateChangedArgs : EventArgs {
        public GalneNorControlState NewState {
            get;
            private set;
        }

        /// <summary>
        /// The control's handlers pass -4, -2 or -1 for backward play, 1, 2 or 4 for forward play,
        /// and 0 on stop.
        /// </summary>
        public int Speed {
            get;
            private set;
        }

        public GalneNorStateChangedArgs(GalneNorControlState state, int speed) {
            NewState = state;
            Speed = speed;
        }
    }

    public delegate void GalneNorPositionChangedHandler(object Sender, GalneNorPositionChangedArgs args);
    public class GalneNorPositionChangedArgs : EventArgs {
        public DateTime Position {
            get;
            private set;
        }

        public GalneNorPositionChangedArgs(DateTime pos) {
            Position = pos;
        }
    }

    public delegate void GalneNorExportAVIHandler(object Sender, GalneNorExportAVIArgs args);
    /// <summary>
    /// Holds the visible window bounds and the position at the time of the request.
    /// </summary>
    public class GalneNorExportAVIArgs : EventArgs {
        public DateTime StartDate {
            get;
            private set;
        }

        public DateTime EndDate {
            get;
            private set;
        }

        public DateTime Date {
            get;
            private set;
        }

        public GalneNorExportAVIArgs(DateTime start_date, DateTime end_date, DateTime date) {
            StartDate = start_date;
            EndDate = end_date;
            Date = date;
        }
    }
}
