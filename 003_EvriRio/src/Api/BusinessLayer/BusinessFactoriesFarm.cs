/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace EvriRio.Api.BusinessLayer
{
    public class BusinessFactoriesFarm
    {
        public BusinessFactoriesFarm()
        {

        }
    }
}
