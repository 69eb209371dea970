/*
 * Optional licensed features with fixed numbers from 0 to 17, where None is 0; because every value
 * is explicit, reordering or adding members leaves each feature's number unchanged.
 */
namespace EvriRio.License
{
    public enum LicenseSpecials
    {
        None                = 0, 
        Warehouses          = 1, 
        DMM                 = 2, 
        DKA                 = 3, 
        ANAG                = 4, 
        Axiogr              = 5, 
        Paragogi            = 6, 
        ItemRecipes         = 7, 
        ItemCodes           = 8, 
        ItemLots            = 9, 
        ItemDimensions      = 10, 
        ItemSerialNumbers   = 11, 
        ItemKavaBlanks      = 12,
        Installations       = 13, 
        WorkNotes           = 14, 
        ReportGenerator     = 15, 
        ImportsExports      = 16,  
        WebServer           = 17
    }
}
