/*
 * Wraps an author string in a profile hyperlink that uses the same ShowUrl command as the status
 * links.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Documents;

namespace Ixneren.Twitter.WPF
{
   /// <summary>
   /// Turns an author string into a one-item list holding a profile hyperlink, for a RichTextBlock;
   /// null gives an empty list.
   /// </summary>
   public class StatusInfoConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This list is returned in every case, so a null author yields an empty list rather
            // than null.
            List<Inline> inlines = new List<Inline>();
            string username = value as string;
            if (username == null)
            {
                return inlines;
            }
            // Only the text before the first space is kept, so "alice (Alice A)" becomes "alice".
            // A leading space (i == 0) or no space at all leaves the string whole.
            int i = username.IndexOf(' ');
            if (i > 0)
            {
                username = username.Substring(0, i);
            }
            // The name is appended as it stands; an empty string gives a link to the site root.
            string linkString = "http://www.twitter.com/" + username;
            Hyperlink link = new Hyperlink();
            link.Inlines.Add(new Run(username));
            link.NavigateUri = new Uri(linkString, UriKind.Absolute);
            link.Command = TwitterCommands.ShowUrl;
            link.CommandParameter = linkString;
            inlines.Add(link);

            return inlines;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
