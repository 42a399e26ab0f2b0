using System.Windows;
using System.Windows.Controls;

namespace MVF_Detector
{
    /// <summary>
    /// Interaction logic for GetPatientInfo.xaml
    /// </summary>
    public partial class GetPatientInfo : Window
    {
        /// <summary>
        /// Each field stays "Null" unless Input is clicked with a gender chosen; then all four are
        /// overwritten from the controls, even if a box is empty.
        /// </summary>
        public string name = "Null", gender = "Null", age = "Null", disease = "Null";
        /// <summary>
        /// ShowDialog in the constructor blocks, so the caller reads these fields once new returns.
        /// </summary>
        public GetPatientInfo()
        {
            InitializeComponent();
            ShowDialog();
        }

        private void InputButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsFemale.IsChecked == false && IsMale.IsChecked == false) {
            } else {
                if (IsFemale.IsChecked == true)
                    gender = "Female";
                else
                    gender = "Male";
                name = nameBOX.Text;
                age = ageBOX.Text;
                disease = diseaseBOX.Text;
            }
            Close();
        }
    }
}
