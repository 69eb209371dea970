/*
 * Click callback that receives the MenuEntry that was clicked.
 */
namespace EvriRio.Menus
{
    public delegate void MenuEntryClickHandler(MenuEntry sender);
}
