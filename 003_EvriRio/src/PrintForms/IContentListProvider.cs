/*
 * A list of content providers, one per slot, with SlotCount giving how many there are.
 */
namespace EvriRio.PrintForms
{
    public interface IContentListProvider
    {
        int SlotCount { get; }
        IContentProvider GetContentProvider(int slotNo);
    }
}
