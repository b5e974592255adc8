/*
 * Holds one password string, written to and read from JSON under the key "password".
 */
using Newtonsoft.Json;

namespace BatMobile.SkeletonImpl.Users.Edition
{
    [System.Serializable]
    public class PasswordDto
    {
        [JsonProperty("password")]
        public string Password { get; set; }

        public PasswordDto(string password)
        {
            Password = password;
        }
    }
}
