using System;
using EvriRio.Api.DatabaseLayer;
using EvriRio.Api.BusinessLayer.Validation;

namespace EvriRio.Api.BusinessLayer.Interfaces
{
    /// <summary>
    /// Contract for a business object that a table mapper can load, save and delete; it carries its
    /// dirty state and audit fields alongside the data.
    /// </summary>
    public interface IMappableObject
    {
        // true if no object was read from the database
        bool IsNewRecord { get; }

        // the primary key as it was when it was read from the table
        ContentValues OriginalPrimaryKey { get; set; }

        /// <summary>
        /// Audit stamps; the CreatedBy and UpdatedBy strings pair with the times set beside them.
        /// </summary>
        DateTime CreatedAt { get; set; }
        string CreatedBy  { get; set; }
        DateTime UpdatedAt { get; set; }
        string UpdatedBy { get; set; }

        // mark the object as clean (no pending saves)
        void MarkClean();

        /// <summary>
        /// Cleared by MarkClean, so a caller can test it to skip saving an unchanged object.
        /// </summary>
        bool IsDirty { get; }

        //Validate the BO data
        void Validate(ValidationScenario scenario, ValidationResult result);
    }
}
