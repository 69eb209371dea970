/*
 * Tells IMappableObject.Validate which operation it checks for: insert, update, save or delete.
 */
namespace EvriRio.Api.BusinessLayer.Validation
{
    public enum ValidationScenario
    {
        Insert, 
        Update, 
        Save,
        Delete
    }
}
