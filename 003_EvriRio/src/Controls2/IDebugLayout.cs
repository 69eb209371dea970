/*
 * A flag that a control exposes to turn layout debugging on or off.
 */
namespace EvriRio.Controls2
{
    public interface IDebugLayout
    {
        bool DebugLayout { get; set; }
    }
}
