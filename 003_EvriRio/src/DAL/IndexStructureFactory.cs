namespace EvriRio.DAL
{
    /// <summary>
    /// A factory for index structure objects
    /// </summary>
    public class IndexStructureFactory : IObjectFactory
    {
        public object Create()
        {
            return new IndexStructure();
        }
    }
}
