/*
 * Asks for a user name: GetUsername shows the window modally and returns the text the box held
 * when the window closed.
 */
using System.Windows;
using System.Windows.Controls;

namespace MVF_Detector
{
    /// <summary>
    /// Interaction logic for LoginWin.xaml
    /// </summary>
    public partial class LoginWin : Window
    {
        /// <summary>
        /// Updated on every text change, so closing the window by any means still returns it; null
        /// if the box was never edited.
        /// </summary>
        public string userName;
        public LoginWin()
        {
            InitializeComponent();
        }

        public static string GetUsername()
        {
            var loginWind = new LoginWin();
            loginWind.ShowDialog();
            return loginWind.userName;
        }

        private void Login_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UsernameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            userName = UsernameBox.Text;
        }
    }
}
