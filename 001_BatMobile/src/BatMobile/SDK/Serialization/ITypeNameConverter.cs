namespace BatMobile.SDK.Serialization
{
    /// <summary>
    /// Convert qualify class name
    /// </summary>
    public interface ITypeNameConverter
    {
        string GetRuntimeTypeName(string serializedTypeName);

        string GetSerializedTypeName(string runtimeTypeName);
    }
}
