using System.Collections.Generic;
using System.Threading.Tasks;

namespace BRARERIX
{
    /// <summary>
    /// Host- und HTTP-Client für dem BRARERIX-BW-Webservice
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Sendet eine Anfrage ab, ob der Anwender, die Anwenderin für BRARERIX-BW zugelassen ist und LoginItem liefert
        /// </summary>
        /// <returns>LoginItem</returns>
        Task<List<LoginItem>> LoginAsync();


        /// <summary>
        /// Sendet eine Anfrage zum Liefern aller 
        /// Kontaktadressen der Fahrgäste ab.
        /// </summary>
        /// <returns>ContactItem-Liste</returns>
        Task<List<ContactItem>> ContactsAsync();

        /// <summary>
        /// Sendet eine Anfrage zum Liefern aller aktuellen DrivingItems ab. 
        /// Diese Objekte enthalten die Transport-Daten. 
        /// </summary>
        /// <returns>DrivingItem-Liste</returns>
        Task<List<DrivingItem>> DrivingsAsync();

        /// <summary>
        /// Zugriff auf einen Anwender, eine Anwenderin liefert als UserItem
        /// </summary>
        Task<UserItem> UserAsync();

        /// <summary>
        /// Sendet die Anfrage zum Liefern der BeförderungsItems Liste ab. 
        /// </summary>
        Task<List<DepartureItem>> RefreshDataAsync();

        /// <summary>
        /// Namensgebung für das Senden und Erfasssen von DrivingItems.
        /// Ein DrivingItem enthält die aktuellen Transport-Daten der Befoerderung.
        /// </summary>
        Task SaveDrivingItemAsync(DrivingItem item);

        /// <summary>
        /// Namensgebung zum Senden von den Anwenderdaten.
        /// </summary>
        Task SaveUserItemAsync(UserItem item);

        /// <summary>
        /// Namensgebung zum serverseitigen Erfassen von neuen 
        /// oder zum Änderen von vorhandenen Beförderungen
        /// </summary>
        Task SaveDepartureItemAsync(DepartureItem item, bool isNewItem);

        /// <summary>
        /// Namensgebung zum serverseitigen Löschen einer vorhandenen Beförderung
        /// </summary>
        Task DeleteDepartureItemAsync(string id);


    }
}
