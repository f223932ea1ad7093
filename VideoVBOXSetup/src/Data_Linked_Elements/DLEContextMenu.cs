/*
 * Turns clicks on this context menu's items into one ContextMenuClick event that carries a
 * ContextMenuItem value naming the chosen item. Subscribers handle that single event and switch on
 * the value, rather than wiring up each menu item themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup.Data_Linked_Elements
{
  public partial class DLEContextMenu : ContextMenu
  {
    public event EventHandler<ContextMenuEventArgs> ContextMenuClick;

    public DLEContextMenu()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Finds the clicked item by comparing the sender's reference against each item field in turn.
    /// The whole body is skipped when no handler is attached, so an unrecognised sender only throws
    /// while ContextMenuClick has a subscriber.
    /// </summary>
    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
      if (ContextMenuClick != null)
      {
        ContextMenuEventArgs eventArgs = null;

        if (sender == BringToFront)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.BringToFront);
        }
        else if (sender == SendToBack)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.SendToBack);
        }
        else if (sender == Delete)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.Delete);
        }
        else if (sender == Save)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.Save);
        }
        else if (sender == Copy)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.Copy);
        }
        else if (sender == Export)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.Export);
        }
        else if (sender == AddToGroup)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.AddToGroup);
        }
        else if (sender == RemoveFromGroup)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.RemoveFromGroup);
        }
        else if (sender == SaveGroup)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.SaveGroup);
        }
        else if (sender == ExportGroup)
        {
          eventArgs = new ContextMenuEventArgs(ContextMenuItem.ExportGroup);
        }
        else
        {
          // The exception carries the message as its parameter name. It reaches the caller that
          // routed the click, and ContextMenuClick is not raised.
          throw new ArgumentOutOfRangeException("DLEContextMenu.MenuItem_Click() - sender not recognised");
        }

        ContextMenuClick(this, eventArgs);
      }
    }
  }

  /// <summary>
  /// Carries the chosen item to ContextMenuClick handlers in a readonly field that is set once in
  /// the constructor.
  /// </summary>
  public class ContextMenuEventArgs : EventArgs
  {
    public readonly ContextMenuItem item;

    public ContextMenuEventArgs(ContextMenuItem item)
    {
      this.item = item;
    }
  }
}
