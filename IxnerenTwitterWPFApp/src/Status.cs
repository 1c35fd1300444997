/*
 * Plain data holders that TwitterApi.GetStatuses fills from each status element of a response,
 * with one Status and one User per element.
 */
using System;

namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// One status as the server gives it. CreatedAt is local time.
    /// </summary>
    public class Status
    {
        private long _id;
        /// <summary>
        /// Parsed from the id element with the invariant culture; a reply sends it back as
        /// in_reply_to_status_id.
        /// </summary>
        public long Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        private String _text;
        public String Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        private DateTime _createdAt;
        public DateTime CreatedAt
        {
            get { return this._createdAt; }
            set { this._createdAt = value; }
        }

        private String _source;
        /// <summary>
        /// Taken unchanged as the source element's text.
        /// </summary>
        public String Source
        {
            get { return this._source; }
            set { this._source = value; }
        }

        private User _user;
        /// <summary>
        /// GetStatuses always sets a User, so code that reads User.ScreenName on a fetched status
        /// needs no null check.
        /// </summary>
        public User User
        {
            get { return this._user; }
            set { this._user = value; }
        }
    }

    /// <summary>
    /// The author of a status.
    /// </summary>
    public class User
    {
        private String _screenName;
        public String ScreenName
        {
            get { return this._screenName; }
            set { this._screenName = value; }
        }
    }
}
