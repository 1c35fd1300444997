/*
 * The main window signs the user in from saved or typed credentials and builds the timeline panels
 * recorded in application settings. It keeps those settings in step as panels are opened and
 * closed. Saved passwords are encrypted with Windows DPAPI for the current user and stored as
 * Base64, and a password still stored as plain text is re-encrypted on startup. LoadStartupPanels
 * must run only after Username and Password are set, because every panel and the status box get a
 * TwitterApi built from them. Routed commands from status items prefill the status box for
 * replies, retweets and direct messages, and open links in the browser.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;

namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private String _username;
        public String Username
        {
            get { return this._username; }
            set { this._username = value; }
        }

        private String _password;
        public String Password
        {
            get { return this._password; }
            set { this._password = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Username = Properties.Settings.Default.TwitterUsername;
            String storedPassword = Properties.Settings.Default.TwitterPassword;
            Password = UnprotectPassword(storedPassword);
            // UnprotectPassword returns its input unchanged when it cannot decrypt it, so a result
            // equal to the stored value means the setting held plain text. For example, a stored
            // "abc" fails Base64 decoding, comes back as "abc", and is then saved again in
            // encrypted form.
            if (!String.IsNullOrEmpty(Password) && Password == storedPassword)
            {
                Properties.Settings.Default.TwitterPassword = ProtectPassword(Password);
                Properties.Settings.Default.Save();
            }

            // If either value is missing, the login grid is shown and no panels are built.
            // LoadStartupPanels then runs later from LoginInformation.
            if (String.IsNullOrEmpty(Username) || String.IsNullOrEmpty(Password))
            {
                btnLogout.Visibility = Visibility.Collapsed;
                gridLogin.Visibility = Visibility.Visible;
            }
            else
            {
                LoadStartupPanels();
            }
        }

        private void LoadStartupPanels()
        {
            btnLogout.Visibility = Visibility.Visible;
            // Each panel and the status box get their own TwitterApi, built from the same
            // credentials.
            ctrlStatusUpdate.Twitter = new TwitterApi(Username, Password);

            // When no panel is recorded at all, the defaults are stored and this method runs once
            // more. The second pass sees AllFriends true and takes the else branch, so the
            // recursion stops after one step.
            if (!Properties.Settings.Default.AllFriends && !Properties.Settings.Default.Replies &&
                (Properties.Settings.Default.SearchQueries == null || Properties.Settings.Default.SearchQueries.Count == 0))
            {
                LoadDefaultStartupPanels();
            }
            else
            {
                if (Properties.Settings.Default.AllFriends)
                {
                    // Hiding the button marks the panel as open, and it also tells AddReplies that
                    // All Friends holds index 0.
                    btnAllFriends.Visibility = Visibility.Collapsed;
                    AddAllFriends();
                }

                if (Properties.Settings.Default.Replies)
                {
                    btnReplies.Visibility = Visibility.Collapsed;
                    AddReplies();
                }

                // Search panels are appended after the friends and replies panels, in their stored
                // order.
                if (Properties.Settings.Default.SearchQueries != null && Properties.Settings.Default.SearchQueries.Count > 0)
                {
                    foreach (String query in Properties.Settings.Default.SearchQueries)
                    {
                        AddSearchTimeline(query);
                    }
                }
            }

		}

        private void LoadDefaultStartupPanels()
        {
            Properties.Settings.Default.AllFriends = true;
            Properties.Settings.Default.Save();

            LoadStartupPanels();

        }

        private void AddReplies()
        {
            // Keeps Replies just after All Friends: index 1 when All Friends is showing, otherwise
            // index 0 so Replies comes first.
            if (btnAllFriends.Visibility == Visibility.Collapsed)
            {
                AddFriendsTimeline("Replies", 1, TimelineMode.Replies);
            }
            else
            {
                AddFriendsTimeline("Replies", 0, TimelineMode.Replies);
            }
        }

        private void AddAllFriends()
        {
            AddFriendsTimeline("All Friends", 0, TimelineMode.Friends);
        }

        private void AddFriendsTimeline(String title, int index, TimelineMode mode)
        {
            FriendsTimeline ft = new FriendsTimeline();
            ft.CloseRequested += new CloseRequestedDelegate(panel_CloseRequested);
            ft.Twitter = new TwitterApi(Username, Password);
            ft.Mode = mode;
            ft.PanelTitle = title;
            // An index of -1 appends the panel at the end. Any other value inserts the panel at
            // that position, which must not exceed the current child count.
            if (index != -1)
            {
                Main.Children.Insert(index, ft);
            }
            else
            {
                Main.Children.Add(ft);
            }
        }

        void panel_CloseRequested(ITimelinePanel panel)
        {
            // Panels are told apart by title, and the search titles built here start with "Search:
            // ", so search panels reach only the last branch. Each branch clears the matching
            // setting so the panel stays closed on the next start. Where a button exists, it is
            // shown again so the panel can be reopened.
            if (panel.PanelTitle == "All Friends")
            {
                btnAllFriends.Visibility = Visibility.Visible;
                Properties.Settings.Default.AllFriends = false;
                Properties.Settings.Default.Save();
            }
            else if (panel.PanelTitle == "Replies")
            {
                btnReplies.Visibility = Visibility.Visible;
                Properties.Settings.Default.Replies = false;
                Properties.Settings.Default.Save();
            }
            else if (panel is SearchTimeline)
            {
                Properties.Settings.Default.SearchQueries.Remove((panel as SearchTimeline).Query);
                Properties.Settings.Default.Save();
            }

            // Taking the panel out of Main unloads it, which stops a search panel's refresh timer.
            Main.Children.Remove(panel as UIElement);
        }

        private void AddSearchTimeline(String query)
        {
            SearchTimeline st = new SearchTimeline();
            st.CloseRequested += new CloseRequestedDelegate(panel_CloseRequested);
            st.PanelTitle = "Search: " + query;
            st.Twitter = new TwitterApi(Username, Password);
            st.Query = query;
            Main.Children.Add(st);
        }

        private void btnTweet_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the status box. When it opens, focus goes first to the control and then into
            // its text box.
            if(gridTweet.Visibility == Visibility.Visible)
            {
                gridTweet.Visibility = Visibility.Collapsed;
            }
            else
            {
                gridTweet.Visibility = Visibility.Visible;
                ctrlStatusUpdate.Focus();
                ctrlStatusUpdate.SetFocus();
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            NewSearch ns = new NewSearch();
            ns.Owner = this;

            // ShowDialog blocks until the dialog closes. It returns true only when a non-empty
            // query was accepted.
            bool? result = ns.ShowDialog();
            if (result.Value)
            {
                // The setting is null until the first search is saved, so the list is created when
                // it is first needed.
                if (Properties.Settings.Default.SearchQueries == null)
                {
                    Properties.Settings.Default.SearchQueries = new System.Collections.ArrayList();
                }
                    Properties.Settings.Default.SearchQueries.Add(ns.Query);
                Properties.Settings.Default.Save();
                AddSearchTimeline(ns.Query);
            }
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Asks layout to measure the window again whenever the grid is resized.
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Marks All Friends as open, saves that choice, then adds the panel at index 0.
        /// </summary>
        private void btnAllFriends_Click(object sender, RoutedEventArgs e)
        {
            btnAllFriends.Visibility = Visibility.Collapsed;
            Properties.Settings.Default.AllFriends = true;
            Properties.Settings.Default.Save();
            AddAllFriends();
        }

        private void btnReplies_Click(object sender, RoutedEventArgs e)
        {
            // Replies lands at index 0 or 1, depending on whether All Friends is open.
            btnReplies.Visibility = Visibility.Collapsed;
            Properties.Settings.Default.Replies = true;
            Properties.Settings.Default.Save();
            AddReplies();
        }

        private void Reply_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is the status being acted on. Any other parameter is ignored.
            Status status = e.Parameter as Status;
            if (status != null)
            {
                Trace.WriteLine("Reply " + status.Text);
                gridTweet.Visibility = Visibility.Visible;
                // A reply starts with "@" and the author's screen name, and it keeps the status as
                // the reply target so UpdateStatus receives it.
                ctrlStatusUpdate.Setup("@" + status.User.ScreenName + " ", status);
                ctrlStatusUpdate.Focus();
                ctrlStatusUpdate.SetFocus();
            }
        }

        private void Retweet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Status status = e.Parameter as Status;
            if (status != null)
            {
                Trace.WriteLine("Retweet " + status.Text);
                gridTweet.Visibility = Visibility.Visible;
                // A retweet quotes the full text after "RT @name: " and is sent as a new post, not
                // as a reply.
                ctrlStatusUpdate.Setup("RT @" + status.User.ScreenName + ": " + status.Text, null);
                ctrlStatusUpdate.Focus();
                ctrlStatusUpdate.SetFocus();
            }
        }

        private void DirectMessage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Status status = e.Parameter as Status;
            if (status != null)
            {
                Trace.WriteLine("Direct Message " + status.Text);
                gridTweet.Visibility = Visibility.Visible;
                // A direct message is a status that starts with "D " and the screen name, with no
                // reply target.
                ctrlStatusUpdate.Setup("D " + status.User.ScreenName + " ", null);
                ctrlStatusUpdate.Focus();
                ctrlStatusUpdate.SetFocus();
            }
        }

        private void OtherActions_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Status status = e.Parameter as Status;
            if (status != null)
            {
                // This action is only traced and does nothing else.
                Trace.WriteLine("Other Actions " + status.Text);
            }
        }

        /// <summary>
        /// Matches LoginInformationEnteredDelegate. The credentials are held in memory for this
        /// session, and they are written to settings, with the password encrypted, only when
        /// persist is true.
        /// </summary>
        private void LoginInformation(String username, String password, bool persist)
        {
            Username = username;
            Password = password;

            if (persist)
            {
                Properties.Settings.Default.TwitterUsername = username;
                Properties.Settings.Default.TwitterPassword = ProtectPassword(password);
                Properties.Settings.Default.Save();
            }

            gridLogin.Visibility = Visibility.Collapsed;
            LoadStartupPanels();
        }

        private static String ProtectPassword(String password)
        {
            // Null or empty input passes through unchanged, so an empty setting stays empty
            // instead of becoming an encrypted empty string.
            if (String.IsNullOrEmpty(password))
            {
                return password;
            }
            // Uses no extra entropy and the CurrentUser scope, so only the same Windows user
            // account can decrypt the result.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        private static String UnprotectPassword(String stored)
        {
            if (String.IsNullOrEmpty(stored))
            {
                return stored;
            }
            // Any value that is not valid Base64 or does not decrypt for this user is returned as
            // it stands. Window_Loaded relies on this to spot passwords still stored as plain
            // text.
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            // Only the saved credentials are cleared. The panel choices stay in settings, so the
            // next login rebuilds the same panels.
            Properties.Settings.Default.TwitterUsername = null;
            Properties.Settings.Default.TwitterPassword = null;
            Properties.Settings.Default.Save();

            // Clearing Main unloads every panel, which stops the search refresh timers.
            Main.Children.Clear();
            btnLogout.Visibility = Visibility.Collapsed;
            gridLogin.Visibility = Visibility.Visible;            
        }

        private void ShowUrl_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Trace.WriteLine("ShowUrl: " + e.Parameter);
            Uri url;
            if (Uri.TryCreate(e.Parameter as String, UriKind.Absolute, out url)
                && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(url.AbsoluteUri);
            }
        }

        private void RibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every routed command bound to this handler is always enabled.
            e.CanExecute = true;
        }
    }
}
