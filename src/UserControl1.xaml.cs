/*
 * Code-behind for an empty 300-by-300 control; its constructor only loads the XAML, a blank grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace MVF_Detector
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public UserControl1()
        {
            InitializeComponent();
        }
    }
}
