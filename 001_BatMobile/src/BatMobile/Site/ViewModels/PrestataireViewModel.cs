/*
 * View model over a PrestataireModel: it casts the base Model with as, and Lot and GetLotAsync
 * read or await the lot through that cast.
 */
using BatMobile.Site.Models;
using System.Threading.Tasks;
using BatMobile.Site.Assignation;

namespace BatMobile.Site.ViewModels
{
    public class PrestataireViewModel : AssignationViewModel
    {
        /// <summary>
        /// Null when the base Model is not a PrestataireModel; Lot and GetLotAsync then throw
        /// NullReferenceException.
        /// </summary>
        public PrestataireModel ModelPresta { get { return Model as PrestataireModel; } }
        public LotChantierModel Lot { get { return ModelPresta.Lot; } }

        public PrestataireViewModel(PrestataireModel model) : base(model)
        {
        }

        public async Task<LotChantierModel> GetLotAsync()
        {
            return await ModelPresta.GetLotAsync(); ;
        }
    }
}
