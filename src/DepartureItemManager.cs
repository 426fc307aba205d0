/*
 * Passes each call straight through to the IRestService given to the constructor. It adds no
 * caching, checks or error handling of its own, so the service's exceptions and fallback results
 * reach the caller unchanged. The only translation is in DeleteDepartureAsync, which sends just
 * the item's Id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BRARERIX
{
    public class DepartureItemManager
    {
        IRestService restService;

        public DepartureItemManager(IRestService service)
        {
            restService = service;
        }

        public Task<List<LoginItem>> GetLoginAsync()
        {
            return restService.LoginAsync();
        }


        public Task<List<ContactItem>> GetContactsAsync()
        {
            return restService.ContactsAsync();
        }

        public Task<List<DrivingItem>> GetDrivingsAsync()
        {
            return restService.DrivingsAsync();
        }

        public Task<UserItem> GetUserAsync()
        {
            return restService.UserAsync();
        }

        public Task<List<DepartureItem>> GetDeparturesAsync()
        {
            return restService.RefreshDataAsync();
        }

        public Task SaveDrivingAsync(DrivingItem item)
        {
            return restService.SaveDrivingItemAsync(item);
        }

        public Task SaveUserAsync(UserItem item)
        {
            return restService.SaveUserItemAsync(item);
        }

        /// <summary>
        /// isNewItem is forwarded unchanged; with RestService, true picks POST and the default
        /// false picks PUT.
        /// </summary>
        public Task SaveDepartureAsync(DepartureItem item, bool isNewItem = false)
        {
            return restService.SaveDepartureItemAsync(item, isNewItem);
        }

        public Task DeleteDepartureAsync(DepartureItem item)
        {
            return restService.DeleteDepartureItemAsync(item.Id);
        }
    }
}
