/*
 * Keeps the current user's connection details (id, name, space, encrypted refresh token, language
 * and custom color) as one record persisted to a single file in the app data directory. The shared
 * Instance loads it once on first await: if the file exists it is read and deserialized, otherwise
 * a blank instance is used. Save hands the whole object to a saver for the same directory and Id.
 * Erase deletes the file and clears the connection fields.
 */
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;

using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Security;
using BatMobile.Utils;

using Newtonsoft.Json;

using System;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.SkeletonImpl.Users
{
  [Serializable]
  public class SerializedUserConnection : IUserConnection
  {
    public static readonly string Id = "SerializedUserConnection";

    public static readonly AsyncLazy<SerializedUserConnection> Instance
      = new AsyncLazy<SerializedUserConnection>(async () =>
      {
        SerializedUserConnection _instance = new SerializedUserConnection();

        string path = GetFilePath();
        bool ce = await IOHelper.CheckFileExists(path).NoSync();

        if (ce)
        {
          string json = await IOHelper.ReadFile(path).NoSync();
          try
          {
            var jsonSerializer = SerializerProvider.GetSerializer();
            // If deserialization throws, the error is only traced and the blank instance created
            // above is returned instead, so a corrupt file behaves like a missing one.
            _instance = await jsonSerializer.DeserializeFromInternalObjectAsync<SerializedUserConnection>(json, null).NoSync();
          }
          catch (Exception e)
          {
            SolbeRia.XForms.SDK.Utils.DebugHelper.ConsoleTrace(e.Message, SolbeRia.XForms.SDK.Utils.DebugHelper.TraceType.Error);
            SolbeRia.XForms.SDK.Utils.DebugHelper.ConsoleTrace(e.StackTrace, SolbeRia.XForms.SDK.Utils.DebugHelper.TraceType.Error);
          }
        }

        return _instance;
      });

    public string UserId { get; set; }
    public string Username { get; set; }

    public SpaceDto Space { get; set; }

    public EncryptedString RefreshToken { get; set; }


    public string UserLanguage { get; set; }

    [JsonIgnore]
    public Color CustomColor { get; set; }
    /// <summary>
    /// CustomColor is excluded from JSON, so this hex string is what gets serialized; deserializing
    /// calls the setter, which rebuilds CustomColor from it.
    /// </summary>
    public string CustomColorString
    {
      get
      {
        return ColorToString.ConvertToHex(CustomColor);
      }
      set
      {
        CustomColor = Color.FromHex(value);
      }
    }

    [Obsolete]
    public EncryptedString Password { get; set; }

    public SerializedUserConnection()
    {
    }

    public void SetInfos(string userId, string username, SpaceDto space, EncryptedString refreshToken, Color custom)
    {
      UserId = userId;
      Username = username;
      Space = space;
      RefreshToken = refreshToken;
      CustomColor = custom;
    }

    public async Task UpdateSpaceAsync(SpaceDto space)
    {
      Space = space;
      // Persists at once, unlike SetInfos and SetLanguage, which only change memory until Save is
      // called.
      await Save();
    }

    public void SetLanguage(string lang)
    {
      UserLanguage = lang;
    }


    /// <summary>
    /// Username and UserLanguage are not required; a refresh token, a space and a non-blank user id
    /// are enough to reconnect.
    /// </summary>
    public bool CanConnect() => RefreshToken != null && Space != null && !string.IsNullOrWhiteSpace(UserId);

    protected static string GetPath()
    {
      return PathFactoryBase.CurrentAppDataDirectory;
    }

    protected static string GetFilePath()
    {
      // This is the path Instance reads from and Erase deletes.
      return Path.Combine(GetPath(), Id + ObsoleteGenericSaver.SerializationExtension);
    }

    public async Task Save()
    {
      ObsoleteGenericSaver serializer = new ObsoleteGenericSaver(GetPath());
      await serializer.SaveAsync(Id, this).NoSync();
    }

    public async Task Erase()
    {
      string file = GetFilePath();
      bool ce = await IOHelper.CheckFileExists(file).NoSync();
      if (ce)
      {
        await IOHelper.DeleteFile(file).NoSync();
      }

      // The current CustomColor is passed back in, so erasing keeps the color; UserLanguage is not
      // touched either.
      SetInfos(null, null, null, null, CustomColor);
    }
  }
}
