/*
 * A box for writing a status and sending it through TwitterApi.UpdateStatus, either as a new post
 * or as a reply. The owner sets Twitter first and may call Setup to prefill the text and the reply
 * target, then call SetFocus. The send button or the Return key sends whatever is in the box, and
 * an empty box is ignored. If sending fails, the text stays in the box and an error line is shown.
 */
using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;
using System.Net;

namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// Interaction logic for StatusUpdate.xaml
    /// </summary>
    public partial class StatusUpdate : UserControl
    {
        public StatusUpdate()
        {
            InitializeComponent();
        }

        private TwitterApi _twitter;
        public TwitterApi Twitter
        {
            get { return this._twitter; }
            set { this._twitter = value; }
        }

        /// <summary>
        /// This value is passed with every send, and null means a plain post. It is cleared after a
        /// successful send so the next post is not a reply.
        /// </summary>
        private Status _replyToStatus;
        public Status ReplyToStatus
        {
            get { return this._replyToStatus; }
            set { this._replyToStatus = value; }
        }

        HttpWebRequest request = null;
        private void Tweet(String message)
        {
            
            Tweet(message, null);
        }

        /// <summary>
        /// Sends the current box text and ReplyToStatus rather than the arguments, so what goes out
        /// is exactly what is shown at send time.
        /// </summary>
        private void Tweet(String message, Status replyTo)
        {
            if (request == null)
            {
                try
                {
                    this.Twitter.UpdateStatus(txtTweet.Text, ReplyToStatus);

                    // The box and the reply target are cleared only when UpdateStatus returns
                    // without throwing, so a failed send keeps both for another try.
                    txtTweet.Text = String.Empty;
                    ReplyToStatus = null;
                }
                catch (Exception e)
                {
                    txtError.Text = "Send failed";
                    Debug("Tweet crashed: " + e.Message + ": " + e.StackTrace);
                }
                finally
                {
                    request = null;
                }
            }
            
            
        }

        private void btnSend_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(txtTweet.Text))
            {
                Tweet(txtTweet.Text);
            }
        }

        private void txtTweet_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !String.IsNullOrEmpty(txtTweet.Text))
            {
                Tweet(txtTweet.Text);
            }
        }

        /// <summary>
        /// The window calls this for reply, retweet and direct message. replyTo is non-null only
        /// for replies.
        /// </summary>
        public void Setup(String text, Status replyTo)
        {
            txtTweet.Text = text;
            ReplyToStatus = replyTo;
        }

        public void SetFocus()
        {
            txtTweet.Focus();
        }

        private void Debug(String message)
        {
            String tracingMessage = "[" + DateTime.Now.ToShortDateString() + DateTime.Now.ToShortTimeString() + "] - "
                + "StatusUpdate";
            tracingMessage += ": " + message;
            Trace.WriteLine(tracingMessage);
        }
    }
}
