/*
 * Lets the user choose one profile of a product and returns it to the screen that opened this one
 * through the sub-navigation result message. Init clears the list, stores the message id, parses
 * the product id, and loads that product's profiles into the list on the main thread. Choosing a
 * profile publishes it and closes the screen, while Back publishes a default result.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Extensions;
using FenleVik.Data.Offer;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels.Sale
{
    public class ProfilesViewModel : SubViewModelBase<Profile>
    {
        private readonly IOfferService offerService;

        private MvxCommand<Profile> submitProfile;
        private ObservableCollection<Profile> profiles;

        public ProfilesViewModel(IOfferService offerService)
        {
            this.offerService = offerService;
            Profiles = new ObservableCollection<Profile>();
        }

        public ObservableCollection<Profile> Profiles
        {
            get => profiles;
            private set => SetProperty(ref profiles, value);
        }

        public MvxCommand<Profile> SubmitProfile => submitProfile ?? (submitProfile =
            new MvxCommand<Profile>(SubmitProfileImpl));

        protected override bool IsTimedUpdateEnable => true;

        public async Task Init(string messageId, string productId)
        {
            InvokeOnMainThread(() =>
            {
                Profiles.Clear();
            });

            MessageId = messageId;
            // A product id that is not an integer cancels at once, publishing a default result
            // before any profiles are loaded.
            if (!int.TryParse(productId, out int id))
            {
                Cancel();
                return;
            }

            var profiles = await offerService.GetProfilesFromProduct(id).ConfigureAwait(false);

            InvokeOnMainThread(() =>
            {
                Profiles.AddRange(profiles);
            });
        }

        private void SubmitProfileImpl(Profile profile)
        {
            ReturnResult(profile);
        }
    }
}
