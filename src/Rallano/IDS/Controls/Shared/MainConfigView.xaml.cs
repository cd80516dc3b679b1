/*
 * Shows a still image with two buttons and tells its host which one was pressed through two public
 * delegate fields. The heatmap button flips IsHeatMapEnabled, relabels itself to match, then
 * raises HeatMapRequested. The configurations button raises MaskConfigurationRequested. The image
 * is loaded from the URI string given to the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Rallano.IDS.Controls.Shared
{
    /// <summary>
    /// Interaction logic for MainConfigView.xaml
    /// </summary>
    public partial class MainConfigView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        private bool _isHeatMapEnabled;
        public bool IsHeatMapEnabled {
            get => _isHeatMapEnabled;
            set {
                if (value == _isHeatMapEnabled) return;
                _isHeatMapEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These are public delegate fields rather than events, so holders can assign or invoke
        /// them directly. An unassigned one is skipped when raised.
        /// </summary>
        public EventHandler HeatMapRequested;
        public EventHandler MaskConfigurationRequested;
        public MainConfigView(string imageSource)
        {
            InitializeComponent();
            // new Uri throws UriFormatException for a relative or malformed string.
            MainImage.Source = new BitmapImage(new Uri(imageSource));
            this.DataContext = this;
        }

        private void OnHeatMapDrawClicked(object sender, RoutedEventArgs e)
        {
            IsHeatMapEnabled = !IsHeatMapEnabled;
            var button = sender as Button;
            // The label shows the action the next click takes: "Hide HeatMap" while enabled.
            if (IsHeatMapEnabled) { button.Content = "Hide HeatMap"; }
            else { button.Content = "Show HeatMap"; }

            HeatMapRequested?.Invoke(this,EventArgs.Empty);
        }

        private void OnConfigurationsClicked(object sender, RoutedEventArgs e)
        {
            MaskConfigurationRequested?.Invoke(this,EventArgs.Empty);
        }
    }
}
