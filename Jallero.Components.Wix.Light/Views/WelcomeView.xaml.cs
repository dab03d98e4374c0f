/*
 * Code-behind of the welcome view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Jallero.Components.Wix.Light.Views
{
    public partial class WelcomeView : Grid
    {
        public WelcomeView()
        {
            InitializeComponent();
        }
    }
}
