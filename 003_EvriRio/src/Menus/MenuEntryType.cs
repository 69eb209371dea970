/*
 * Menu entry kinds 0 to 3: normal, parameter editing, user reports, user imports and exports.
 */
namespace EvriRio.Menus
{
    public enum MenuEntryType
    {
        Normal = 0,
        EditParametersMenu = 1,
        UserReportsMenu = 2,
        UserImportsExportsMenu = 3,
    }
}
