/*
 * Keeps a list of MenuEntry objects in step with a native menu item collection: the CollectionBase
 * hooks add or remove each entry's MirroredMenuItem whenever the list changes, so callers only
 * edit this list. UpdateEnabled passes the license and rights down to each entry, which recurses
 * into its own children.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using EvriRio.License;

namespace EvriRio.Menus {
  /// <summary>A collection of MenuEntry instances. Encapsulates a MenuItem object that is exposed.</summary>
  public class MenuEntriesCollection : CollectionBase {
    /// <summary>Creates a new MenuEntriesCollection instance with empty menu items collection.</summary>
    /// <param name="winItems">A native menu items collection object (a field in Menu instance).</param>
    public MenuEntriesCollection(Menu.MenuItemCollection winItems) {
      this.winItems = winItems;
    }

    private Menu.MenuItemCollection winItems;
    public Menu.MenuItemCollection WinItems { get { return winItems; } }

    public void Add(MenuEntry entry) {
      List.Add(entry);
    }

    public void AddRange(MenuEntriesCollection entries) {
      foreach (MenuEntry e in entries) List.Add(e);
    }

    public MenuEntry this[int index] {
      get { return (MenuEntry)List[index]; }
    }

    public void Remove(MenuEntry entry) {
      List.Remove(entry);
    }

    public int IndexOf(MenuEntry entry) { return List.IndexOf(entry); }

    /// <summary>
    /// Removes the native items while the entries are still listed, because after base.OnClear the
    /// list is empty.
    /// </summary>
    protected override void OnClear() {
      foreach (MenuEntry me in this) {
        if (winItems.Contains(me.MirroredMenuItem)) winItems.Remove(me.MirroredMenuItem);
      }
      base.OnClear();
    }

    /// <summary>
    /// Native items are always appended, so an insert at any index other than the end only logs a
    /// warning, and the native order then differs from the list order.
    /// </summary>
    protected override void OnInsertComplete(int index, object value) {
      base.OnInsertComplete(index, value);
      MenuEntry mnuentry = (MenuEntry)value;
      if (index != winItems.Count) QuarofenLog.Warning("Wanring: Adding menu item \"" + mnuentry.Caption + "\" at end, out of index");
      winItems.Add(mnuentry.MirroredMenuItem);
    }

    protected override void OnRemoveComplete(int index, object value) {
      base.OnRemoveComplete(index, value);
      MenuEntry mnuentry = (MenuEntry)value;
      if (winItems.Contains(mnuentry.MirroredMenuItem)) winItems.Remove(mnuentry.MirroredMenuItem);
    }

    /// <summary>
    /// The replaced entry's native item is removed and the new one is appended at the end rather
    /// than put at the old position.
    /// </summary>
    protected override void OnSetComplete(int index, object oldValue, object newValue) {
      base.OnSetComplete(index, oldValue, newValue);
      MenuEntry mnuentryold = (MenuEntry)oldValue;
      if (mnuentryold != null) {
        if (winItems.Contains(mnuentryold.MirroredMenuItem)) winItems.Remove(mnuentryold.MirroredMenuItem);
      }
      MenuEntry mnuentrynew = (MenuEntry)newValue;
      if (mnuentrynew != null) {
        if (index != winItems.Count) QuarofenLog.Warning("Wanring: Setting menu item \"" + mnuentrynew.Caption + "\" at end, out of index");
      }
      winItems.Add(mnuentrynew.MirroredMenuItem);
    }

    /// <summary>
    /// Each entry disables itself according to license specials and, for non-administrators,
    /// according to user rights.
    /// </summary>
    public void UpdateEnabled(QuarofenLicense license, bool administrator, string userRights) {
      foreach (object me in this) {
        ((MenuEntry)me).UpdateEnabled(license, administrator, userRights);
      }
    }
  }
}
