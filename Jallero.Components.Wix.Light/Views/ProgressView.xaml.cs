/*
 * Code-behind of the progress view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Jallero.Components.Wix.Light.Views
{
    public partial class ProgressView : Grid
    {
        public ProgressView()
        {
            InitializeComponent();
        }
    }
}
