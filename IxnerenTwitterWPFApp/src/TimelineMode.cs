namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// Which timeline a FriendsTimeline panel loads.
    /// </summary>
    public enum TimelineMode
    {
        Friends,
        Replies
    }
}
