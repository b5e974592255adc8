/*
 * A parameterless exception type with nothing beyond what the base Exception holds.
 */
using System;

namespace BatMobile.CouchDB.Exceptions
{
    public class ConnectionFailedException : Exception
    {
        public ConnectionFailedException() 
            : base()
        {
        }
    }
}
