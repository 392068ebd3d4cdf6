// Stand-in for the AvalonDock docking library (Xceed.Wpf.AvalonDock), which no registry here serves:
// only the members the program uses.
using System;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    /// <summary>
    /// Data of <see cref="DockingManager.DocumentClosed"/>: the document the user closed, whose
    /// Content is still the item it showed.
    /// </summary>
    public class DocumentClosedEventArgs : EventArgs
    {
        public DocumentClosedEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; private set; }
    }
}
