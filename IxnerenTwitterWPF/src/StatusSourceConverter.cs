/*
 * Turns a status source value into " via " followed by either a hyperlink or plain text, as a list
 * of inlines for a RichTextBlock. A value starting with "<a" is read as an HTML anchor by index
 * searches: the link text lies between the first ">" and the last "<", and the address lies
 * between href=" and the next quote. Any other non-empty value is shown as text, and null or empty
 * gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Documents;

namespace Ixneren.Twitter.WPF
{
    public class StatusSourceConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<Inline> inlines = new List<Inline>();
            string sourceValue = value as string;
            if (!string.IsNullOrEmpty(sourceValue))
            {
                inlines.Add(new Run(" via "));
                // has the value an url
                if (sourceValue.StartsWith("<a"))
                {
                    //find starting of link text
                    int startLinkPosition = sourceValue.IndexOf('>') + 1;
                    //find starting of link
                    string hrefPrefix = "href=\"";
                    int startHrefPosition = sourceValue.IndexOf(hrefPrefix) + hrefPrefix.Length;
                    string linkText = null;
                    string linkValue = null;
                    // With no ">" in the value, IndexOf returns -1, which makes startLinkPosition
                    // 0 and skips reading the link text.
                    if (startLinkPosition > 0)
                    {
                        linkText = sourceValue.Substring(startLinkPosition, sourceValue.LastIndexOf('<') - startLinkPosition);
                    }
                    if (startHrefPosition > 0)
                    {
                        linkValue = sourceValue.Substring(startHrefPosition, sourceValue.IndexOf('"', startHrefPosition) - startHrefPosition);
                    }
                    //a valid link
                    if (Uri.IsWellFormedUriString(linkValue, UriKind.Absolute))
                    {
                        Hyperlink link = new Hyperlink();
                        link.NavigateUri = new Uri(linkValue, UriKind.Absolute);
                        link.Command = TwitterCommands.ShowUrl;
                        link.CommandParameter = linkValue;
                        link.Inlines.Add(new Run(linkText));
                        inlines.Add(link);
                    }
                    else
                    {
                        inlines.Add(new Run(sourceValue));
                    }
                }
                else
                {
                    inlines.Add(new Run(sourceValue));

                }
            }
            return inlines;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
