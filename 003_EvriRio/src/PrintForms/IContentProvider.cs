/*
 * Data source for print forms: values by variable name, paging state, and related lists by
 * relation name.
 */
namespace EvriRio.PrintForms
{
    public interface IContentProvider
    {
        int PageNo { get; set; }
        int PagesCount { get; }
        string Original { get; }

        object GetValue(string variable);
        IContentListProvider GetRelatedList(string relationName);
    }
}
