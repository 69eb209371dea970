/*
 * Callback that hands over master-table values together with the related table's rows as a
 * ModelList.
 */
namespace EvriRio.ImportExport2
{
    public delegate void ImportExportStrategyDataAvailableHandler(IModel masterTableValues, ModelList relatedTableRows);
}
