/*
 * Formats a DateTime as relative text against the local clock. A time from today is described by
 * elapsed hours or minutes; an earlier day is shown as yesterday, a weekday, last week or a short
 * date.
 */
using System;
using System.Windows.Data;

namespace Ixneren.Twitter.WPF
{
    public class TimeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // This is an unboxing cast, so any non-null value other than a DateTime throws
                // InvalidCastException.
                DateTime time = (DateTime)value;
                return GetHumanTime(time);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        private string GetHumanTime(DateTime date)
        {
            string humanTime = string.Empty;
            //today , yesterday or
            if (date.Date == DateTime.Today)
            {
                TimeSpan diff = DateTime.Now.Subtract(date);

                if (diff.Hours == 1)
                {
                    humanTime = "About an hour ago";
                }
                else if (diff.Hours == 0)
                {
                    if (diff.Minutes < 5)
                    {
                        humanTime = "Moments ago";
                    }

                    else
                    {
                        humanTime = diff.Minutes + " minutes ago";
                    }
                }
                else if (diff.Hours > 0)
                {
                    humanTime = diff.Hours + " hours ago";
                }
            }
            else
            {
                // Counts whole calendar days between the dates, so a time late yesterday counts as
                // 1 day even if it was only minutes ago.
                TimeSpan diff = DateTime.Today.Subtract(date.Date);
                if (diff.Days == 1)
                {
                    humanTime = "Yesterday";
                }
                else if (diff.Days < 7)
                {
                    humanTime = "on " + date.DayOfWeek;
                }

                else if (diff.Days > 7 && diff.Days < 14)
                {
                    humanTime = "Last week";
                }

                else
                {

                    humanTime = "on " + date.ToShortDateString();
                }

            }

            return humanTime;
        }
    }
}
