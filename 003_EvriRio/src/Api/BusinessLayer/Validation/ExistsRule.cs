/*
 * Declares an internal class with no members.
 */
namespace EvriRio.Api.BusinessLayer.Validation
{
	class ExistsRule
    {
	}
}
