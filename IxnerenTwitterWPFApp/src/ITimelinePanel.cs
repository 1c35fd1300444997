using System;

namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// A panel in the main window's row; its host tells panels apart by their title.
    /// </summary>
    public interface ITimelinePanel
    {
        String PanelTitle { get; }
    }
}
