/*
 * Output that overrides none of the hooks, so paginator events produce nothing.
 */
namespace EvriRio.Reports.Outputs
{
    public class ScreenOutputStream : OutputStreamBase
    {
        public ScreenOutputStream()
        {
        }
    }
}
