/*
 * Shows one panel of statuses, either the friends timeline or the replies as chosen by Mode,
 * fetched through the TwitterApi held in Twitter. Loaded shows the title, starts a five-minute
 * DispatcherTimer and loads at once; each tick loads again, and Unloaded stops the timer. Mode,
 * Twitter and PanelTitle must be set before the panel loads, since Load reads them then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;

namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// Interaction logic for FriendsTimeline.xaml: the friends timeline or the replies, by Mode.
    /// </summary>
    public partial class FriendsTimeline : UserControl, ITimelinePanel
    {
        public event CloseRequestedDelegate CloseRequested;

        DispatcherTimer timer;

        public FriendsTimeline()
        {
            InitializeComponent();
            // Refreshes every five minutes, from Loaded on.
            timer = new DispatcherTimer();
            // The timer is only created here; nothing refreshes until UserControl_Loaded starts
            // it.
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = new TimeSpan(0, 5, 0);
        }

        void timer_Tick(object sender, EventArgs e)
        {
            Load();
        }

        private TimelineMode _mode;
        public TimelineMode Mode
        {
            get { return this._mode; }
            set { this._mode = value; }
        }

        private TwitterApi _twitter;
        public TwitterApi Twitter
        {
            get { return this._twitter; }
            set { this._twitter = value; }
        }

        private String _panelTitle;
        public String PanelTitle
        {
            get { return this._panelTitle; }
            set { this._panelTitle = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtTitle.Text = PanelTitle;
            timer.Start();
            Load();
        }

        /// <summary>
        /// A panel taken out of the window stops refreshing; Loaded starts it again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
        }

        private void Load()
        {
            // The fetch is queued on the panel's Dispatcher, so Load returns at once and
            // ItemsSource is set on the thread that owns the list.
            Action a = delegate()
            {
                try
                {
                    // Any Mode other than Replies loads the friends timeline.
                    if (Mode == TimelineMode.Replies)
                    {
                        itmsFriendsTimeline.ItemsSource = this.Twitter.GetReplies();
                    }
                    else
                    {
                        itmsFriendsTimeline.ItemsSource = this.Twitter.GetFriendsTimeline();
                    }
                }
                catch (Exception e)
                {
                    // A failed call, including one on a null Twitter, is only traced, and the list
                    // keeps its last items until the next tick.
                    Trace.WriteLine("[" + DateTime.Now.ToShortDateString() + DateTime.Now.ToShortTimeString() + "] - "
                        + PanelTitle + ": Load crashed: " + e.Message + ": " + e.StackTrace);
                }
            };

            Dispatcher.BeginInvoke(a, null);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // With no handler attached, the click does nothing; a handler receives this panel as
            // its argument.
            if (CloseRequested != null)
            {
                CloseRequested(this);
            }
        }
    }
}
