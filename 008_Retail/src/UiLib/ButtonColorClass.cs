/*
 * The color names stored per items page, written out by name.
 */
namespace Retail.UiLib {
    enum ButtonColorClass { 
        Blue, Cyan, Green, Red, Yellow, Violet,
        DarkGray, LightGray, Black
    }
}
