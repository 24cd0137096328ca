/*
 * Shows the simulation window, sets one SimulationObject as the binding source, and passes each
 * slider change, button click and radio-button event to a generator or to TreatArrhytmia on that
 * object.
 */
using System.Windows;
using System.Windows.Controls;

namespace PacemakerSimulator
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		private SimulationObject simulation = new SimulationObject();

		public MainWindow()
		{
			InitializeComponent();
			this.DataContext = simulation;
		}

		private void normalBpmChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			simulation.GenerateSinRhytm(simulation.NormalBpm);
		}

		private void btnTreat_Click(object sender, RoutedEventArgs e)
		{
			simulation.TreatArrhytmia();
		}

		private void rbSinBrady_GenerateSinBrady(object sender, RoutedEventArgs e)
		{
			// A fixed 40 bpm gives beats starting at 0, 1.5, 3 and 4.5 s.
			simulation.GenerateSinBradycardia(40);
		}

		private void rbSinArrest_GenerateSinArrest(object sender, RoutedEventArgs e)
		{
			simulation.GenerateSinArrest();
		}

		private void rbSABlock_GenerateSABlock(object sender, RoutedEventArgs e)
		{
			simulation.GenerateSABlock();
		}
	}
}
