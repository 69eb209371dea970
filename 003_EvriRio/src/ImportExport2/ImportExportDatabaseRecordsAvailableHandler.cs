/*
 * Callback that hands over master-table values and related-table values, both as IModel.
 */
namespace EvriRio.ImportExport2
{
    public delegate void ImportExportDatabaseRecordsAvailableHandler(IModel masterTableValues, IModel relatedTableValues);
}
