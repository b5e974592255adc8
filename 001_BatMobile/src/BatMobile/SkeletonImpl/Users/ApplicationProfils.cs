/*
 * Returns the stored profile for an id, or asks DefaultApplicationProfils for that id's default
 * when nothing is stored; the result stays nullable.
 */
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;

namespace BatMobile.SkeletonImpl.Users
{
    public class ApplicationProfils
    {
        public ApplicationProfils()
        {

        }

        public async Task<ApplicationProfil?> GetProfilAsync(string id)
        {
            var profil = await LazySerialization.GetAsync<ApplicationProfil>(id);
            if (profil == null)
                profil = DefaultApplicationProfils.Instance.GetDefaultProfil(id);
            return profil;
        }

    }
}
