namespace EvriRio.DAL
{
    /// <summary>
    /// A factory for field structure objects
    /// </summary>
    public class FieldStructureFactory : IObjectFactory
    {
        /// <summary>
        /// Produces a new empty FieldStructure for code that only knows IObjectFactory.
        /// </summary>
        public object Create()
        {
            return new FieldStructure();
        }
    }
}
