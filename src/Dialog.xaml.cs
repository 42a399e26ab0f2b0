/*
 * Shows a modal message: the constructor wraps the text at spaces into lines, fills the label,
 * then blocks in ShowDialog until OK closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MVF_Detector
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    public partial class Dialog : Window
    {
        public Dialog(string str)
        {
            InitializeComponent();

            char[] delimiterChars = { ' ' };
            string[] words = str.Split(delimiterChars);
            int len = 0;
            List<string> str_list = new List<string>();
            for (int i = 0; i < words.Length;)
            {
                if (len == 0)
                    str_list.Add("");

                // len counts letters only, not the trailing spaces; a word that would bring it to
                // 30 or more resets len without advancing i, so the next pass opens a new line,
                // e.g. 25 plus 6.
                if (len == 0 || (words[i].Length + len < 30))
                {
                    str_list[str_list.Count - 1] = str_list.Last() + words[i] + " ";
                    len = len + words[i].Length;
                    ++i;
                }
                else
                    len = 0;
            }

            label.Content = string.Join("\n", str_list);
            ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
