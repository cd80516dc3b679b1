/*
 * Binds an alarm list view to a given view model; with null it is left without data.
 */
using System.Windows.Controls;

namespace Rallano.IDS.Controls.Shared
{
	public partial class AlarmView
	{
		public AlarmViewModelBase VM;
	
		public AlarmView(AlarmViewModelBase vm)
		{
			InitializeComponent();
			if (vm != null)
			{
				VM = vm;
				DataContext = vm;
				AlarmsPanel.ItemsSource = VM.Alarms;
			}
		}
	}
}
