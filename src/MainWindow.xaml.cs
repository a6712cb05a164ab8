/*
 * Forwards the save and load menu clicks to the embedded mainUserControl1, closes the window on
 * exit, and shows the about box modally.
 */
using System.Windows;
using System.Windows.Controls;

namespace Misadventure
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // This must run before any handler fires, because it creates mainUserControl1 from the
            // markup.
            InitializeComponent();
        }

        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.mainUserControl1.verb_save();
        }

        private void LoadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.mainUserControl1.verb_load();
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AboutBox ab = new AboutBox();
            // ShowDialog blocks until the about box closes.
            ab.ShowDialog();
        }
    }
}
