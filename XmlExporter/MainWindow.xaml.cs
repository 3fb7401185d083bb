using System.Windows;

namespace XmlExporter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks All, Split, then Selected in that order and returns the first one checked,
        /// falling back to All when none is.
        /// </summary>
        public XmlExportOptions XmlExportOption
        {
            get
            {
                // IsChecked is a nullable bool, so comparing with true treats null as unchecked.
                if (radioExportAll.IsChecked == true)
                {
                    return XmlExportOptions.All;
                }
                if (radioExportSplit.IsChecked == true)
                {
                    return XmlExportOptions.Split;
                }
                if (radioExportSelected.IsChecked == true)
                {
                    return XmlExportOptions.Selected;
                }
                else
                    return XmlExportOptions.All;
            }
        }

        /// <summary>
        /// Setting DialogResult needs the window to have been opened with ShowDialog, which then
        /// returns true.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
