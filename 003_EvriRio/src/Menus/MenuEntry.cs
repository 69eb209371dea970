using System;
using System.Windows.Forms;
using EvriRio.License;

namespace EvriRio.Menus {
  /// <summary>
  /// Wraps a WinForms MenuItem. Caption, shortcut, enabled and checked live on that item; the other
  /// fields live on this object.
  /// </summary>
  public class MenuEntry {
    public MenuEntry(string caption) : this(caption, Shortcut.None, MenuEntryType.Normal, UserRight.None, LicenseSpecials.None, null, null) { }
    public MenuEntry(string caption, MenuEntryClickHandler clickHandler) : this(caption, Shortcut.None, MenuEntryType.Normal, UserRight.None, LicenseSpecials.None, clickHandler, null) { }
    public MenuEntry(string caption, UserRight userRight, MenuEntryClickHandler clickHandler) : this(caption, Shortcut.None, MenuEntryType.Normal, userRight, LicenseSpecials.None, clickHandler, null) { }
    public MenuEntry(string caption, UserRight userRight, LicenseSpecials licenseSpecial, MenuEntryClickHandler clickHandler) : this(caption, Shortcut.None, MenuEntryType.Normal, userRight, licenseSpecial, clickHandler, null) { }
    public MenuEntry(string caption, Shortcut shortcut, UserRight userRight, MenuEntryClickHandler clickHandler) : this(caption, shortcut, MenuEntryType.Normal, userRight, LicenseSpecials.None, clickHandler, null) { }
    public MenuEntry(string caption, Shortcut shortcut, MenuEntryType type, UserRight userRight, LicenseSpecials licenseSpecial, MenuEntryClickHandler clickHandler, object tag) {
      mirroredMenuItem = new MenuItem();
      // The Tag back-reference lets the click handler find this entry from the native sender.
      mirroredMenuItem.Tag = this;
      mirroredMenuItem.ShowShortcut = true;
      mirroredMenuItem.Click += new EventHandler(mirroredMenuItem_Click);
      // The children collection writes through to the native item's MenuItems.
      entries = new MenuEntriesCollection(mirroredMenuItem.MenuItems);

      Caption = caption;
      Shortcut = shortcut;
      Type = type;
      UserRight = userRight;
      LicenseSpecial = licenseSpecial;
      ClickHandler = clickHandler;
      Tag = tag;
    }

    protected MenuItem mirroredMenuItem;
    /// <summary>A Menu or MenuItem that is the mirror of the menu that is actually shown to the user.</summary>
    public MenuItem MirroredMenuItem { get { return mirroredMenuItem; } }

    private MenuEntriesCollection entries;
    /// <summary>Collection of children menu entries (actually a representation of MirroredMenuItem.MenuItems).</summary>
    public MenuEntriesCollection Entries { get { return entries; } }

    /// <summary>The caption of this menu entry.</summary>
    public string Caption { get { return mirroredMenuItem.Text; } set { mirroredMenuItem.Text = value; } }

    /// <summary>The shortcut in this menu entry.</summary>
    public Shortcut Shortcut { get { return mirroredMenuItem.Shortcut; } set { mirroredMenuItem.Shortcut = value; } }

    /// <summary>The menu entry type.</summary>
    public MenuEntryType Type;

    /// <summary>
    /// The right a non-administrator needs for this entry to be enabled. UserRight.None means no
    /// right is required.
    /// </summary>
    public UserRight UserRight;

    /// <summary>The license specials that govern this menu item.</summary>
    public LicenseSpecials LicenseSpecial;

    /// <summary>Is this menu item enabled.</summary>
    public bool Enabled { get { return mirroredMenuItem.Enabled; } set { mirroredMenuItem.Enabled = value; } }

    /// <summary>Is this menu item checked.</summary>
    public bool Checked { get { return mirroredMenuItem.Checked; } set { mirroredMenuItem.Checked = value; } }

    /// <summary>The click handler that is put to mirroredMenuItem.Click event and handles this menu entry's native click.</summary>
    public MenuEntryClickHandler ClickHandler;

    private void mirroredMenuItem_Click(object sender, EventArgs e) {
      // Resolves the entry through the sender's Tag, so the handler called is that of whatever
      // entry the item is tagged with.
      MenuEntry me = (MenuEntry)((MenuItem)sender).Tag;
      if (me.ClickHandler != null) me.ClickHandler(me);
    }

    /// <summary>Any arbitraty data attached to that menu item. Usage scenario: replacing one menu entry with another (caption re-setting).</summary>
    public object Tag;

    /// <summary>
    /// Starts enabled, and only the license and the user rights can disable it. A null license or
    /// null userRights skips that check, and administrators skip the rights check.
    /// </summary>
    public void UpdateEnabled(QuarofenLicense license, bool administrator, string userRights) {
      bool enabled = true;

      if (LicenseSpecial != LicenseSpecials.None) {
        if (license != null) {
          enabled = enabled && license.IsSpecialAllowed(LicenseSpecial);
        }
      }

      if (!administrator) {
        if (UserRight != UserRight.None) {
          if (userRights != null) {
            enabled = enabled && UserRightsMapper.HasRight(userRights, UserRight);
          }
        }
      }

      // Children get their own evaluation, so a disabled parent does not change its children's
      // Enabled value.
      Enabled = enabled;
      Entries.UpdateEnabled(license, administrator, userRights);
    }
  }
}
