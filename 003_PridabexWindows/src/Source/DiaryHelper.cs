/*
 * Builds the day's time slots, one every 15 minutes from the configured start hour to the end
 * hour, and keeps these bounds plus fixed break times in static fields. The static constructor
 * fills them once and then subscribes to parameter changes, so a change to HoraInicio or HoraFin
 * rebuilds the list. Hours wraps the current list in a new view on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;

namespace Pridabex.Windows.Source
{
    static class DiaryHelper
    {
        #region Members
        private static List<TimeSpan> _hours;
        private static TimeSpan _horaInicio;
        private static TimeSpan _horaFin;
        private static TimeSpan _horaInicioDescanso;
        private static TimeSpan _horaFinDescanso;
        #endregion Members

        #region Constructor
        static DiaryHelper()
        {
            InitHours();

            // Subscribing after InitHours means the fields already hold values before any change
            // event can rebuild them.
            Parameters.Default.PropertyChanged += Default_PropertyChanged;
        }

        #endregion Constructor

        #region Properties

        public static TimeSpan HoraInicio
        {
            get { return _horaInicio; }
        }

        public static TimeSpan HoraFin
        {
            get { return _horaFin; }
        }

        public static TimeSpan HoraInicioDescanso
        {
            get { return _horaInicioDescanso; }
        }

        public static TimeSpan HoraFinDescanso
        {
            get { return _horaFinDescanso; }
        }

        public static CollectionView Hours
        {
            get 
            {
                if (_hours == null)
                {
                    InitHours();
                }
                // A rebuild replaces the list object, so views taken before it keep showing the
                // old slots.
                return new CollectionView(_hours); 
            }
        }
        #endregion Properties

        #region Methods
        private static void InitHours()
        {
            _hours = new List<TimeSpan>();

            _horaInicio = Parameters.Default.HoraInicio;
            // Break start and end are both fixed at 15:00, so the break spans no time and does not
            // depend on the parameters.
            _horaInicioDescanso = new TimeSpan(15, 0, 0);
            _horaFinDescanso = new TimeSpan(15, 0, 0);
            _horaFin = Parameters.Default.HoraFin;

            var t = _horaInicio;
            // With start 09:00 and end 10:00 this adds 09:00, 09:15, 09:30, 09:45 and 10:00. Being
            // a do-while, it always adds the start hour, even when the end is earlier.
            do
            {
                _hours.Add(t);
                t = t.Add(new TimeSpan(0, 15, 0));
            }
            while (t <= _horaFin);
        }
        #endregion Methods

        #region Actions

        private static void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other parameters are ignored.
            if (e.PropertyName == "HoraInicio" || e.PropertyName == "HoraFin")
            {
                InitHours();
            }
        }
        #endregion Actions
    }
}
