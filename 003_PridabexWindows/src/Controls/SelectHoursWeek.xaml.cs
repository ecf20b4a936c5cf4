/*
 * Shows a week as seven columns of 24 one-hour cells and lets the user assign hours to a tarifa or
 * free them by clicking. The day order is fixed once per process from the current UI culture and
 * exposed through the Day0 to Day6 properties. Clicking a cell fires the SelectTarifaPeriodo
 * command. In Edit mode, its class handler adds or deletes a period through the catalog service on
 * a background worker. It then raises a Tarifa change, which the instance constructor turns into a
 * Dias change, so bindings read Dias again and rebuild the grid from the service.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Effects;
using System.Globalization;
using ixsaNex.Pridabex.Data.Entities;




namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// SelectHoursWeek
    /// </summary>
    public partial class SelectHoursWeek : Control, INotifyPropertyChanged
    {

        #region Variables

        /// <summary>
        /// Day Of Week
        /// </summary>
        static List<DayOfWeek> _days;

        #endregion

        #region Enum

        /// <summary>
        /// In View a click has no effect; only Edit lets the command handler add or delete periods.
        /// </summary>
        public enum ModeState { View, Edit };

        #endregion


        #region Dependency Properties

        /// <summary>
        /// Tarifa Dependency Property
        /// </summary>
        public static readonly DependencyProperty TarifaProperty =
            DependencyProperty.Register("Tarifa", typeof(int), typeof(SelectHoursWeek),
            new PropertyMetadata(0));


        /// <summary>
        /// Mode Dependency Property
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(ModeState), typeof(SelectHoursWeek),
            new PropertyMetadata(ModeState.View));


        /// <summary>
        /// Day0
        /// </summary>
        public static DependencyProperty Day0Property;

        /// <summary>
        /// Day1Property
        /// </summary>
        public static DependencyProperty Day1Property;

        /// <summary>
        /// Day2Property
        /// </summary>
        public static DependencyProperty Day2Property;

        /// <summary>
        /// Day3Property
        /// </summary>
        public static DependencyProperty Day3Property;

        /// <summary>
        /// Day4Property
        /// </summary>
        public static DependencyProperty Day4Property;

        /// <summary>
        /// Day5Property
        /// </summary>
        public static DependencyProperty Day5Property;

        /// <summary>
        /// Day6Property
        /// </summary>
        public static DependencyProperty Day6Property;
        #endregion

        #region Routed Command

        /// <summary>
        /// SelectTarifaPeriodo
        /// Se lanza cuando se ha pulsado en una hora para seleccionar su periodo de tarifa
        /// </summary>
        private static RoutedCommand _selectTarifaPeriodo = null;

        #endregion



        #region Properties

        /// <summary>
        /// Id of the tarifa being edited; hours in Dias that belong to it are marked -1. Only
        /// assignments through this setter raise the notification, so a change made with SetValue
        /// directly, as a binding does, does not refresh Dias.
        /// </summary>
        public int Tarifa
        {
            set
            {
                SetValue(TarifaProperty, value);
                OnPropertyChanged("Tarifa");
            }
            get { return (int)GetValue(TarifaProperty); }
        }


        public ModeState Mode
        {
            set
            {
                SetValue(ModeProperty, value);
            }
            get { return (ModeState)GetValue(ModeProperty); }
        }

        /// <summary>
        /// Day0 to Day6 have no setter, so each keeps the default taken from the culture-dependent
        /// order: with a Monday-first culture Day0 is Monday and Day6 is Sunday.
        /// </summary>
        public DayOfWeek Day0
        {
            get { return (DayOfWeek)GetValue(Day0Property); }
        }

        public DayOfWeek Day1
        {
            get { return (DayOfWeek)GetValue(Day1Property); }
        }

        public DayOfWeek Day2
        {
            get { return (DayOfWeek)GetValue(Day2Property); }
        }

        public DayOfWeek Day3
        {
            get { return (DayOfWeek)GetValue(Day3Property); }
        }

        public DayOfWeek Day4
        {
            get { return (DayOfWeek)GetValue(Day4Property); }
        }

        public DayOfWeek Day5
        {
            get { return (DayOfWeek)GetValue(Day5Property); }
        }

        public DayOfWeek Day6
        {
            get { return (DayOfWeek)GetValue(Day6Property); }
        }

        /// <summary>
        /// Shared by all instances. The handler requires the command's original source to be a
        /// Button whose DataContext is a Source.TarifaPeriodo, since the cast to Button fails
        /// otherwise.
        /// </summary>
        public static RoutedCommand SelectTarifaPeriodo
        {
            get { return SelectHoursWeek._selectTarifaPeriodo; }
        }

        #endregion


        #region Events
       
        /// <summary>
        /// Property Changed Event Handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Constructors

        /// <summary>
        /// The periods shown are read again whenever Tarifa is reported changed, including after
        /// a click adds or deletes one.
        /// </summary>
        public SelectHoursWeek()
        {
            InitializeComponent();
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Tarifa")
                    OnPropertyChanged("Dias");
            };
        }

        /// <summary>
        /// SelectHoursWeek
        /// </summary>
        static SelectHoursWeek()
        {

            #region RoutedCommand

            // Registered once for the type, so every instance handles the command no matter which
            // cell inside it raises it.
            _selectTarifaPeriodo = new RoutedCommand("SelectTarifaPeriodo", typeof(SelectHoursWeek));
            //
            // Register the command binding for the SelectTarifaPeriodo command for
            // this control.
            //
            CommandManager.RegisterClassCommandBinding(typeof(SelectHoursWeek)
                , new CommandBinding(SelectHoursWeek.SelectTarifaPeriodo,
                    OnExecuteSelectTarifaPeriodo));
            #endregion

            // Built once per process, so a later change of CurrentUICulture does not reorder the
            // columns. With Monday as the first day, i = 0..5 gives Monday..Saturday through
            // (DayOfWeek)i + 1 and i = 6 wraps to Sunday. Any other first day, Saturday included,
            // gives the Sunday-first enum order.
            _days = new List<DayOfWeek>();
            for (int i = 0; i < 7; i++)
            {
                if (CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek == DayOfWeek.Monday)
                {
                    if (i.Equals(6))
                        _days.Add(DayOfWeek.Sunday);
                    else
                        _days.Add((DayOfWeek)i + 1);
                }
                else
                    _days.Add((DayOfWeek)i);
            }


            // Must come after _days is filled because each default value is read from it. The
            // field initializers for TarifaProperty and ModeProperty have already run before this
            // body.
            Day0Property =
            DependencyProperty.Register("Day0",
               typeof(DayOfWeek), typeof(SelectHoursWeek),
               new PropertyMetadata(_days[0]));

            // Day1Property
            Day1Property =
            DependencyProperty.Register("Day1",
               typeof(DayOfWeek), typeof(SelectHoursWeek),
               new PropertyMetadata(_days[1]));

            // Day2Property
            Day2Property =
            DependencyProperty.Register("Day2",
                typeof(DayOfWeek), typeof(SelectHoursWeek),
                new PropertyMetadata(_days[2]));

            // Day3Property
            Day3Property =
            DependencyProperty.Register("Day3",
               typeof(DayOfWeek), typeof(SelectHoursWeek),
               new PropertyMetadata(_days[3]));

            // Day4Property
            Day4Property =
            DependencyProperty.Register("Day4",
                typeof(DayOfWeek), typeof(SelectHoursWeek),
                new PropertyMetadata(_days[4]));

            // Day5Property
            Day5Property =
             DependencyProperty.Register("Day5",
                typeof(DayOfWeek), typeof(SelectHoursWeek),
                new PropertyMetadata(_days[5]));

            // Day6Property
            Day6Property =
              DependencyProperty.Register("Day6",
              typeof(DayOfWeek), typeof(SelectHoursWeek),
              new PropertyMetadata(_days[6]));
        }


        #endregion




        #region Command/Route Executions

        /// <summary>
        /// Decides the action from the clicked cell. A stored hour of this tarifa (ID present,
        /// Value -1) is deleted. A free hour (no ID, Value -4) becomes a new period of this tarifa.
        /// An hour of another tarifa has an ID but a positive Value and is left as is.
        /// </summary>
        private static void OnExecuteSelectTarifaPeriodo(object target, ExecutedRoutedEventArgs args)
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            SelectHoursWeek control = target as SelectHoursWeek;
            // Read here on the UI thread and captured, because a dependency property cannot be
            // read from the worker thread.
            int tarifaID =control.Tarifa;
            Source.TarifaPeriodo tarifaPeriodo = ((Button)args.OriginalSource).DataContext as Source.TarifaPeriodo;
            // In View mode no work is started.
            if (control.Mode.Equals(ModeState.Edit))
            {
                worker.DoWork += (sender, ea) =>
                {
                    if (tarifaPeriodo != null)
                    {
                        if (tarifaPeriodo.DayOfWeek.HasValue)
                        {
                            if (tarifaPeriodo.TarifaPeriodoID.HasValue)
                            {
                                if (tarifaPeriodo.Value.Equals(-1))
                                {
                                    TarifaPeriodoRowKey tpk = new TarifaPeriodoRowKey();
                                    tpk.TarifaPeriodoID = tarifaPeriodo.TarifaPeriodoID.Value;
                                    Service.Catalogo.DeleteTarifaPeriodo(tpk);
                                }// end if
                            }// end if
                            else
                            {
                                if (tarifaPeriodo.Value.Equals(-4))
                                {
                                    TarifaPeriodoRow tp = new TarifaPeriodoRow();

                                    tp.TarifaID = tarifaID;
                                    tp.Dia = (int)tarifaPeriodo.DayOfWeek.Value;
                                    // new DateTime() is midnight, so adding Hora gives the start
                                    // of that hour. For the 8:00 cell, HoraInicial is 8:00 and
                                    // HoraFinal 8:59, both in the FormatoHora format, so the
                                    // period stays inside one hour.
                                    DateTime dt = new DateTime();
                                    dt = dt.Add(tarifaPeriodo.Hora);
                                    tp.HoraInicial = dt.ToString(Pridabex.Windows.Localization.TextResources.FormatoHora);
                                    dt = dt.AddHours(1).AddMinutes(-1);// se le resta 1 minuto para evitar que se visualice como que dura una hora más
                                    tp.HoraFinal = dt.ToString(Pridabex.Windows.Localization.TextResources.FormatoHora);
                                    TarifaPeriodoRowKey pk = new TarifaPeriodoRowKey();
                                    Service.Catalogo.AddTarifaPeriodo(tp, pk);

                                }// end if
                            }// end else


                            // Raised for any clicked cell that has a day, even when neither branch
                            // called the service, so the grid is read again after each such click.
                            control.OnPropertyChanged("Tarifa");
                            
                        }// end if
                    }// end if
                };
                // Exceptions from the service calls are captured by the worker and shown to the
                // user when it completes.
                worker.RunWorkerCompleted += (sender, ea) =>
                {
                    if (ea.Error != null)
                        MessageBox.Show(ea.Error.Message);
                };
                worker.RunWorkerAsync();
            }// end if
        }// end 


        #endregion


        #region Functions

        /// <summary>
        /// One column per day in Day0..Day6 order, each with the 24 hours of that day. An hour of
        /// this Tarifa has Value -1, a free hour -4 and an hour of another tarifa that tarifa's id.
        /// </summary>
        public IEnumerable<object> Dias
        {
            // Fetches all periods from the service on every read. A row marks only the hour given
            // by the number before the first ':' of its HoraInicial, so 08:00 gives 8; HoraInicial
            // must contain ':' for Substring to succeed.
            get
            {
                var periodos = Service.Catalogo.GetPeriodosTarifas();
                var dias = new List<object>();
                foreach (DayOfWeek day in _days)
                {
                    var horas = new List<Source.TarifaPeriodo>();
                    for (int hora = 0; hora < 24; hora++)
                    {
                        var periodo = new Source.TarifaPeriodo { DayOfWeek = day, Hora = new TimeSpan(hora, 0, 0), Value = -4 };
                        // A later matching row overwrites an earlier one, except that a row of
                        // this Tarifa ends the search and so wins. With rows of tarifas 3 then 5
                        // at Monday 8 and Tarifa 5, the cell gets -1; with Tarifa 7 it gets 5.
                        foreach (var row in periodos)
                        {
                            if (row.Dia != (int)day || Convert.ToInt32(row.HoraInicial.Substring(0, row.HoraInicial.IndexOf(':'))) != hora)
                                continue;
                            periodo.TarifaPeriodoID = row.TarifaPeriodoID;
                            periodo.TarifaID = row.TarifaID;
                            periodo.Value = row.TarifaID == Tarifa ? -1 : row.TarifaID;
                            if (row.TarifaID == Tarifa)
                                break;
                        }
                        horas.Add(periodo);
                    }
                    // Each column exposes Nombre, the current UI culture's abbreviated day name,
                    // and Horas, the day's 24 cells from hour 0 to 23.
                    dias.Add(new { Nombre = CultureInfo.CurrentUICulture.DateTimeFormat.GetAbbreviatedDayName(day), Horas = horas });
                }
                return dias;
            }
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="info"></param>
        private void OnPropertyChanged(string info)
        {
            // Raising the event is skipped when nothing is subscribed.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
        #endregion


    }
}
