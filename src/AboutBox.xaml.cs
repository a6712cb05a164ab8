/*
 * Window built from its XAML markup, with one click handler that closes it.
 */
using System.Windows;

namespace Misadventure
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing the window also returns control to a caller waiting in ShowDialog.
            this.Close();
        }
    }
}
