/*
 * A modal dialog that asks for a search query. The search button or the Return key closes it with
 * DialogResult true and the text in Query, and an empty box is ignored. The close button returns
 * false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixneren.Twitter.WPF.App
{
    public partial class NewSearch : Window
    {
        public NewSearch()
        {
            InitializeComponent();
        }

        String _query;
        /// <summary>
        /// The owner reads this after ShowDialog returns true. It stays null when the dialog is
        /// cancelled.
        /// </summary>
        public String Query
        {
            get { return this._query; }
            set { this._query = value; }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(txtQuery.Text))
            {
                Search();
            }
        }

        private void Search()
        {
            DialogResult = true;
            Query = txtQuery.Text;
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the query box so the user can type at once.
            txtQuery.Focus();
        }

        private void txtQuery_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !String.IsNullOrEmpty(txtQuery.Text))
            {
                Search();
            }
        }
    }
}
