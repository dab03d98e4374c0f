/*
 * Code-behind of the main window; it only loads its XAML.
 */
using System.Windows;

namespace Jallero.Components.Wix.Light
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
