/*
 * Marks a user type with no fields beyond AbstractUserDto's as a standard database table.
 */
using BatMobile.Database;
using System;

namespace BatMobile.Skeleton.Users
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class ClientFinalDto : AbstractUserDto
    {
    }
}
