/*
 * Read and write permission checks, each keyed by a business object's Type.
 */
using System;

namespace EvriRio.Api.Session.Interfaces
{
    interface IRole
    {
        bool CanRead(Type businessObjectType);
        bool CanWrite(Type businessObjectType);
    }
}
