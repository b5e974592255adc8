/*
 * Obsolete user type stored as a standard database table, whose roles are fixed rather than
 * per-user. The role overrides are kept out of both JSON and SQLite storage.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Users;

using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace BatMobile.SkeletonImpl.Users
{
  [Serializable]
  [DatabaseTable(DatabaseTableType.Standard)]
  [Obsolete]
  public class User : UserBase
  {

    [JsonIgnore]
    [Ignore]
    public override IEnumerable<ApplicationRole> AllRoles
    {
      get
      {
        return Users.ApplicationRoles.GetAllRoles();
      }
    }

    [JsonIgnore]
    [Ignore]
    public override IEnumerable<ApplicationRole> AvailableRoles
    {
      get
      {
        // Same full list as AllRoles, so every role counts as available.
        return Users.ApplicationRoles.GetAllRoles();
      }
    }

    [JsonIgnore]
    [Ignore]
    public override ApplicationRole DefaultRole
    {
      get
      {
        // Users get READER unless another role is assigned.
        return ApplicationRolesBase.READER;
      }
    }


    public override string GetSerialTypeName()
    {
      return "Utilisateur";
    }

  }
}
