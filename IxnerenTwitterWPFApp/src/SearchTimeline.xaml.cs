/*
 * A panel that shows the results of one search query and reloads them every five minutes while it
 * is on screen. The owner sets Twitter, Query and PanelTitle before the panel loads. Loaded shows
 * the title, starts the timer and loads at once, and Unloaded stops the timer. The close button
 * does not remove the panel itself; it raises CloseRequested so the owner can remove it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;

namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// Handlers receive the panel that asks to be closed, typed as ITimelinePanel so one handler
    /// can serve more than one panel type.
    /// </summary>
    public delegate void CloseRequestedDelegate(ITimelinePanel panel);

    /// <summary>
    /// Interaction logic for SearchTimeline.xaml
    /// </summary>
    public partial class SearchTimeline : UserControl, ITimelinePanel
    {
        public event CloseRequestedDelegate CloseRequested;

        DispatcherTimer timer;

        public SearchTimeline()
        {
            InitializeComponent();
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            // Five minutes pass between refreshes. The first load comes from Loaded, not from a
            // tick.
            timer.Interval = new TimeSpan(0, 5, 0);
        }

        void timer_Tick(object sender, EventArgs e)
        {
            Load();
        }

        private String _query;
        public String Query
        {
            get { return this._query; }
            set { this._query = value; }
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
            // The fetch and the binding both run inside this delegate, which is queued on the
            // panel's dispatcher, so ItemsSource is set on the UI thread. A failure is only
            // traced, and the earlier results stay shown.
            Action a = delegate()
            {
                try
                {
                    itmsSearchTimeline.ItemsSource = this.Twitter.GetSearchResults(Query);
                }
                catch (Exception e)
                {
                    Debug("Load crashed: " + e.Message + ": " + e.StackTrace);
                }
            };

            Dispatcher.BeginInvoke(a, null);
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseRequested != null)
            {
                CloseRequested(this);
            }
        }

        private void Debug(String message)
        {
            // The prefix holds the date and the time, written back to back with no space between
            // them, followed by the panel title, so traces from several panels can be told apart.
            String tracingMessage = "[" + DateTime.Now.ToShortDateString() + DateTime.Now.ToShortTimeString() + "] - "
                + PanelTitle;
            tracingMessage += ": " + message;
            Trace.WriteLine(tracingMessage);
        }
    }
}
