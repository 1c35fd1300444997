using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows;

namespace Ixneren.Twitter.WPF
{
    /// <summary>
    /// replaces urls/links in the text status with hyperlink elements
    /// and returns a collection of replacements. the provided collection
    /// can be assigned directly to the inlines collection of a wpf textblock
    /// </summary>
    public class StatusConverter : IValueConverter
    {
        /// <summary>
        /// FindStringEnd takes the nearest of these markers after the link start, whatever their
        /// order here.
        /// </summary>
        private string[] linkEndMarkers = new string[] { " ", ". ", ",", ": ", "!", "@ " };

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<Inline> inlines = null;
            string text = value as string;
            if (text != null)
            {
                inlines = new List<Inline>();
                if (text.Length > 0)
                {
                    int position = 0;
                    int newPosition = 0;
                    bool isProfileLink = false;

                    do
                    {
                        isProfileLink = false;
                        //startsWith http?
                        newPosition = FindLinkStart(text, position, out isProfileLink);
                        // When no link start remains, nothing is added here and the loop ends; the
                        // text after the last link is added below.
                        if (newPosition >= 0)
                        {
                            //insert non link text first
                            int length = newPosition - position;
                            string nonLinkText = text.Substring(position, length);
                            // This run is added even when it is empty, as when the link begins
                            // right at position.
                            inlines.Add(new Run(nonLinkText));
                            int endPosition = FindStringEnd(text, newPosition);
                            // With no marker after the link, the link runs to the end of the text.
                            if (endPosition <= 0)
                            {
                                endPosition = text.Length;
                            }
                            int linkTextLength = endPosition - newPosition;

                            string linkText = text.Substring(newPosition, linkTextLength);
                            //is valid link
                            if (Uri.IsWellFormedUriString(linkText, UriKind.Absolute) || isProfileLink)
                            {
                                Hyperlink link = new Hyperlink();
                                link.Inlines.Add(new Run(linkText));
                                if (isProfileLink)
                                {
                                    var url = "http://www.twitter.com/" + linkText.Substring(1);
                                    link.NavigateUri = new Uri(url, UriKind.Absolute);
                                    link.Command = TwitterCommands.ShowUrl;
                                    link.CommandParameter = url;
                                }
                                else
                                {
                                    link.NavigateUri = new Uri(linkText, UriKind.Absolute);
                                    link.Command = TwitterCommands.ShowUrl;
                                    link.CommandParameter = linkText;
                                }

                                inlines.Add(link);
                            }
                            else
                            {
                                inlines.Add(new Run(linkText));

                            }
                            // Scanning resumes at the end marker itself, so a space or comma after
                            // a link goes into the next run.
                            position = newPosition + linkTextLength;
                            // Once a link reaches the end of the text, nothing is left to scan.
                            if (position >= text.Length)
                            {
                                break;
                            }
                        }
                    } while (newPosition >= 0);

                    // Adds the text after the last link, or the whole text when it has no link.
                    if (position < text.Length)
                    {
                        inlines.Add(new Run(text.Substring(position)));

                    }
                }
            }

            return inlines;
        }

        private int FindStringEnd(string text, int start)
        {
            int linkEnd = -1;
            for (int i = 0; i < linkEndMarkers.Length; i++)
            {
                // Searching from after the link's first character keeps every link at least one
                // character long.
                int markerPosition = text.IndexOf(linkEndMarkers[i], start + 1);
                if (markerPosition > 0 && (linkEnd < 0 || markerPosition < linkEnd))
                {
                    linkEnd = markerPosition;
                }
            }
            return linkEnd;
        }

        private int FindLinkStart(string text, int start, out bool isProfileLink)
        {
            isProfileLink = false;
            if (string.IsNullOrEmpty(text))
            {
                return -1;
            }
            int httpStart = -1;
            int atStart = -1;
            httpStart = text.IndexOf("http://", start, StringComparison.CurrentCultureIgnoreCase);
            atStart = text.IndexOf("@", start, StringComparison.CurrentCultureIgnoreCase);
            if (httpStart == -1 && atStart == -1)
            {
                return -1;
            }
            if (httpStart == -1)
            {
                isProfileLink = true;
                return atStart;

            }
            if (atStart == -1)
            {
                return httpStart;
            }
            if (httpStart < atStart)
            {
                return httpStart;
            }
            else if (atStart < httpStart)
            {
                isProfileLink = true;
                return atStart;
            }
            return httpStart;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// A text block whose content is set from a list of inlines, such as the converters' results.
    /// TextBlock.Inlines is not a dependency property, so it cannot be bound directly.
    /// </summary>
    public class RichTextBlock : TextBlock
    {
        public static DependencyProperty RichTextProperty;

        static RichTextBlock()
        {
            // Makes the control look up a default style keyed on its own type instead of on
            // TextBlock.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RichTextBlock),
                new FrameworkPropertyMetadata(typeof(RichTextBlock)));
            RichTextProperty = DependencyProperty.Register("RichText", typeof(List<Inline>),
                typeof(RichTextBlock), new PropertyMetadata(null, OnRichTextChanged));

        }

        public List<Inline> RichText
        {
            get { return (List<Inline>)GetValue(RichTextProperty); }
            set { SetValue(RichTextProperty, value); }
        }

        public static void OnRichTextChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // When the same list instance arrives again, there is nothing to redo.
            if (e.NewValue == e.OldValue) return;
            RichTextBlock textBlock = sender as RichTextBlock;
            List<Inline> inlines = e.NewValue as List<Inline>;
            // A non-list value, or a sender of another type, leaves the content as it is.
            if (textBlock == null || inlines == null) return;
            // The new list replaces the previous content; it is not appended to it.
            textBlock.Inlines.Clear();
            foreach (Inline i in inlines)
            {
                textBlock.Inlines.Add(i);
            }
        }
    }
}
