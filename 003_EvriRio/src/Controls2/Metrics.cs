/*
 * Shared layout constants: form padding and the gaps between sections, columns and rows, 8 each,
 * plus a layout-debug switch that is off.
 */
namespace EvriRio.Controls2
{
    public static class Metrics
    {
        public const bool DebugControlsLayout = false;

        public const int DefaultFormPadding = 8;
        public const int DefaultFormSectionsGap = 8;
        public const int ColumnsLayoutHorizontalGap = 8;
        public const int RowsLayoutVerticalGap = 8;
    }
}
