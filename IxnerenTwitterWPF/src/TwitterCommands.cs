/*
 * Defines the application's routed UI commands as static properties, each created once in the
 * static constructor. The converters attach ShowUrl to every hyperlink they build, with the target
 * address as the command parameter. Being routed commands, they travel up the element tree to a
 * command binding that handles them.
 */
using System.Windows.Input;

namespace Ixneren.Twitter.WPF
{
    public static class TwitterCommands
    {
        /// <summary>
        /// Backing fields for the properties below; note that retweetMessage backs Retweet.
        /// </summary>
        private static RoutedUICommand replyMessage;
        private static RoutedUICommand retweetMessage;
        private static RoutedUICommand directMessage;
        private static RoutedUICommand otherActions;
        private static RoutedUICommand showUrl;
        private static RoutedUICommand showProfile;

        /// <summary>
        /// Each command gets display text, a name and TwitterCommands as its owner type.
        /// </summary>
        static TwitterCommands()
        {
            ReplyMessage = new RoutedUICommand("Reply Message", "ReplyMessage",
                typeof(TwitterCommands));
            Retweet = new RoutedUICommand("Retweet Message", "Retweet",
               typeof(TwitterCommands));

            DirectMessage = new RoutedUICommand("Direct Message", "DirectMessage",
                typeof(TwitterCommands));

            OtherActions = new RoutedUICommand("Other Actions", "OtherActions",
                typeof(TwitterCommands));

            ShowUrl = new RoutedUICommand("Show URL", "ShowUrl",
                typeof(TwitterCommands));

            ShowProfile = new RoutedUICommand("Show Profile", "ShowProfile",
                typeof(TwitterCommands));
        }

        public static RoutedUICommand ReplyMessage
        { get { return replyMessage; } private set { replyMessage = value; } }

        public static RoutedUICommand Retweet
        { get { return retweetMessage; } private set { retweetMessage = value; } }

        public static RoutedUICommand DirectMessage
        { get { return directMessage; } private set { directMessage = value; } }

        public static RoutedUICommand OtherActions
        { get { return otherActions; } private set { otherActions = value; } }

        /// <summary>
        /// Unlike the first four, ShowUrl and ShowProfile have public setters. Replacing ShowUrl
        /// affects only hyperlinks converted afterwards, since each converter reads the property
        /// when it builds a link.
        /// </summary>
        public static RoutedUICommand ShowUrl
        { get { return showUrl; } set { showUrl = value; } }

        public static RoutedUICommand ShowProfile
        { get { return showProfile; } set { showProfile = value; } }
    }
}
