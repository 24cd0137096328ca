/*
 * Draws an ECG trace in red over a black grid on the control's canvas. Each canvas resize adds
 * grid lines every 10 units. Assigning a new non-empty HeartRythm list triggers the static change
 * handler, which calls DrawEkgLines. DrawEkgLines removes earlier red segments, sorts the points
 * by time, maps seconds and millivolts to coordinates and joins neighbouring points with red
 * lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.CompilerServices;
using EkgGraph;

namespace PacemakerSimulator
{
    /// <summary>
    /// Interaction logic for EkgGraph.xaml
    /// </summary>
    public partial class EkgGraph : UserControl
    {
        public EkgGraph()
        {
            InitializeComponent();
            // The grid is drawn only when the canvas size changes, so nothing appears until the
            // canvas receives its layout size.
            canvas.SizeChanged += Canvas_SizeChanged;

        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double height = canvas.ActualHeight;
            double width = canvas.ActualWidth;
            int thicknessIndex = 0;
            for (int i = 0; i <= width; i+=10)
            {
                // Every fifth line, starting with the first, is heavier: at 10-unit spacing, x =
                // 0, 50 and 100 get thickness 1 and the others get 0.5.
                double thicknessValue = (thicknessIndex % 5) == 0 ? 1 :0.5; 
                thicknessIndex++;
                Line line = new Line { X1 = i, Y1 = 0, X2 = i, Y2 = height, StrokeThickness = thicknessValue, Stroke = Brushes.Black};
                canvas.Children.Add(line);
            }
            thicknessIndex = 0;
            for (int i = 0; i <= height; i += 10)
            {
                double thicknessValue = (thicknessIndex % 5) == 0 ? 1 : 0.5;
                thicknessIndex++;
                Line line = new Line { X1 = 0, Y1 = i, X2 = width, Y2 = i, StrokeThickness = thicknessValue, Stroke = Brushes.Black };
                canvas.Children.Add(line);
            }
        }

        #region Props

        public List<Position> HeartRythm
        {
            get { return (List<Position>)GetValue(HeartRythmProperty); }
            set { SetValue(HeartRythmProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// The default is null, and changes are routed to HeartRythmPropertyChanged, which is what
        /// triggers redrawing.
        /// </summary>
        public static readonly DependencyProperty HeartRythmProperty = DependencyProperty.Register("HeartRythm", typeof(List<Position>), typeof(EkgGraph), new FrameworkPropertyMetadata(null, HeartRythmPropertyChanged));

        #endregion

        #region Handlers
        public event PropertyChangedEventHandler PropertyChanged;

        private void SetValueDp(DependencyProperty property, object value, [CallerMemberName] string p = null)
        {
            SetValue(property, value);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }

        #endregion

        #region Methods
        private void DrawEkgLines()
        {
            ClearCanvas();

            // Sorting by Sec makes segments run left to right whatever the list order is; with
            // fewer than two points, no segment is drawn.
            List<Position> positions = HeartRythm.OrderBy(x => x.Sec).ToList();
            for (int i = 1; i < positions.Count; i++) 
            {
                Position e1 = positions[i - 1];
                Position e2 = positions[i];

                int x1 = ConvertSecToPoint(e1.Sec);
                // Subtracting 1.5 and negating puts 1.5 mV at y = 0 and lower values further down:
                // 0 mV becomes -(-150) = 150.
                int y1 = ConvertMvToPoint(e1.MV - 1.5) * -1;
                int x2 = ConvertSecToPoint(e2.Sec);
                int y2 = ConvertMvToPoint(e2.MV - 1.5) * -1;

                Line line = new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, StrokeThickness = 3, Stroke = Brushes.Red };
                canvas.Children.Add(line);
            }
           
        }

        private void ClearCanvas()
        {
            List<Line> children = new List<Line>();
            foreach (var child in canvas.Children)
            {
                Line line = child as Line;

                // Comparing against the shared Brushes.Red instance removes only trace segments
                // and leaves the black grid lines in place.
                if (line?.Stroke == Brushes.Red)
                {
                    children.Add(line);
                }
            }
            foreach (Line line in children)
            {
                canvas.Children.Remove(line);
            }
        }

        private int ConvertSecToPoint(double sec)
        {
            // Scales by 250 units per second, so one 10-unit grid square spans 0.04 s; 0.2 s
            // becomes 50.
            return (int)Math.Round((sec * 10) / 0.04, 0);
        }

        private int ConvertMvToPoint(double mv)
        {
            // Scales by 100 units per mV, so one grid square spans 0.1 mV; 0.5 mV becomes 50.
            return (int)Math.Round((mv * 10) / 0.1, 0);
        }
        #endregion

        #region Handlers
        private static void HeartRythmPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Redraws only for a non-null, different, non-empty list; setting null or an empty
            // list leaves the previous trace on the canvas.
            if (e.NewValue != null && e.NewValue != e.OldValue)
            {
                if ((e.NewValue as List<Position>)?.Count > 0)
                {
                    (d as EkgGraph).DrawEkgLines();
                }
            }
        }

        #endregion

    }

   
}
