/*
 * Wraps one HttpClient with Basic authentication to read and write departures, drivings, users and
 * contacts on the server API, keeping shared results on static App members. LoginAsync stores
 * App.ServiceToken, which every other URL carries as its Token query value, so login comes before
 * the other requests. The read methods catch request errors and return empty, cached or null
 * results. The save and delete methods let exceptions and EnsureSuccessStatusCode reach the
 * caller. App.ConnectionActive is raised during login, user and driving requests, and UserAsync
 * skips its request while it is set.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BRARERIX
{
    public class RestService : IRestService
    {
        /// <summary>
        /// One client is reused for every request; its Basic authorization header is set once in
        /// the constructor and sent with each call.
        /// </summary>
        HttpClient client;

        /// <summary>
        /// In the login template, {0} is the user, {1} the passphrase and {2} the ServiceMandant
        /// value; LoginAsync escapes each one before formatting.
        /// </summary>
        public static string RestUrlLogin = Constants.BaseAddressAPI + "Login?User={0}&Passphrase={1}&Mandant={2}";
        /// <summary>
        /// In the resource templates, {0} is the path suffix and {1} the session token. The suffix
        /// "/42" with the token "abc" yields BaseAddressAPI plus "Departure/42?Token=abc", while
        /// string.Empty addresses the whole collection.
        /// </summary>
        public static string RestUrlDeparture = Constants.BaseAddressAPI + "Departure{0}?Token={1}";
        public static string RestUrlContact = Constants.BaseAddressAPI + "Contact{0}?Token={1}";
        public static string RestUrlUser = Constants.BaseAddressAPI + "User{0}?Token={1}";
        public static string RestUrlDriving = Constants.BaseAddressAPI + "Driving{0}?Token={1}";
  
        /// <summary>
        /// Holds the departures from the last RefreshDataAsync call. Each refresh first resets it
        /// to an empty list, so after a failed request it is empty rather than stale.
        /// </summary>
        public List<DepartureItem> Items { get; private set; }

        //Konstruktor
        public RestService()
        {
            // Username and password are joined as "user:pass" and Base64-encoded from UTF-8 bytes,
            // the form the HTTP Basic scheme expects.
            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authData));

            client = new HttpClient();
            // A response larger than 256000 bytes makes the read fail with an exception, which the
            // catch blocks of the read methods turn into their fallback result.
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);
        }

        // Login überprüfen, Returnwert LoginItem
        public async Task<List<LoginItem>> LoginAsync()
        {
            // Verbindungsaktiv setzen wegen Send/Receive Schlössle
            App.ConnectionActive = true;
            // Rückgabeliste leer initialisieren
            List<LoginItem> lLogin = new List<LoginItem>();
            // Without a ServiceUser no request is made: the returned list stays empty, and
            // ServiceToken and ServiceTokenFailure keep their earlier values.
            if (App.ServiceUser != "")
            {


                // Zugangsdaten maskiert, damit Zeichen wie & + # die Anfrage nicht verändern
                var uri = new Uri(string.Format(RestUrlLogin, Uri.EscapeDataString(App.ServiceUser), Uri.EscapeDataString(App.ServicePass), Uri.EscapeDataString(App.ServiceMandant)));
                try
                {
                    HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();
                        lLogin = JsonConvert.DeserializeObject<List<LoginItem>>(content);
                        // Only the first entry's token is used; it becomes the Token query value
                        // of every later request in this class.
                        App.ServiceToken = lLogin[0].Token;
                        // Token vorhanden
                        if (App.ServiceToken != "")
                        {
                            // Login hat funktioniert
                            App.ServiceTokenFailure = 1;
                        }
                        else
                        {
                            // Zugangsdaten falsch
                            App.ServiceTokenFailure = -3;
                        }
                    }
                    else
                    {
                        // Kein Light/Pro ID
                        App.ServiceTokenFailure = -2;
                    }
                }
                catch (Exception ex)
                {
                    // Error from the service
                    App.ServiceTokenFailure = -1;
                    // With the token cleared, later requests carry an empty Token value until a
                    // login stores a new one.
                    App.ServiceToken = "";
                }
            }
            // Verbindungsaktiv zurücksetzen wegen Send/Receive Schlössle
            App.ConnectionActive = false;
            // Callers read the outcome from App.ServiceTokenFailure: 1 when a token arrived, -3
            // for an empty token, -2 for a non-success status and -1 after an exception.
            return lLogin;
        }

        // Login User prüfen
        public async Task<UserItem> UserAsync()
        { 
            UserItem lUser = new UserItem();
            // The server is asked only when no user is cached yet and no login or driving request
            // has ConnectionActive set; otherwise the cached App.User is returned.
            if ((App.User.Username == "" || App.User.Username == null) && App.ConnectionActive == false)
            {
                App.ConnectionActive = true;
                var uri = new Uri(string.Format(RestUrlUser, string.Empty, App.ServiceToken));
                try
                {
                    HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();
                        lUser = JsonConvert.DeserializeObject<UserItem>(content);
                    }
                    // ConnectionActive is cleared on both the success path and the exception path,
                    // so a failed request does not block later user lookups.
                    App.ConnectionActive = false;
                }
                catch (Exception ex)
                {
                    // Error from the service
                    App.ConnectionActive = false;
                }
            }
            else
            {
                lUser = App.User;
            }
            // A user whose Username is empty does not replace the cached App.User.
            if (lUser.Username != "")
            {
                App.User = lUser;
            }
            return lUser;
        }

        // Touren abholen
        public async Task<List<DrivingItem>> DrivingsAsync()
        {
            // Verbindungsaktiv setzen wegen Send/Receive Schlössle
            App.ConnectionActive = true;
            // The list starts empty, so a non-success status falls through to the placeholder tour
            // below. When ServiceUser is empty, no request is made and an empty list without a
            // placeholder is stored and returned.
            List<DrivingItem> lDrivings = new List<DrivingItem>();
            // prüfen ob Zugangsdaten vorhanden sind
            if (App.ServiceUser != "")
            {
                var uri = new Uri(string.Format(RestUrlDriving, string.Empty, App.ServiceToken));
                try
                {
                    HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();
                        lDrivings = JsonConvert.DeserializeObject<List<DrivingItem>>(content);
                    }
                    // Keine Touren vorhanden, dann Dummy Tour anlegen
                    if (lDrivings.Count == 0)
                    {
                        // The placeholder gives callers at least one entry: Id 0, today's date at
                        // midnight, pending state, the tour text shown, and GetInitDate values for
                        // all three times.
                        DrivingItem lItem = new DrivingItem();
                        lItem.Id = 0;
                        lItem.DrivingDay = DateTime.Now.Date;
                        lItem.Distribution = "";
                        lItem.Route = "";
                        lItem.Tour = "keine Auslieferung";
                        lItem.Description = "";
                        lItem.PrepareTime = lItem.GetInitDate();
                        lItem.DepartureTime = lItem.GetInitDate();
                        lItem.EndTime = lItem.GetInitDate();
                        lItem.State = TourStateTypes.TourStatePending;
                        lItem.Comment = "";
                        lDrivings.Add(lItem);
                    }

                }
                catch (Exception ex)
                {
                    // Error from the service: Touren unbekannt, nicht leer
                    lDrivings = null;
                }
            }
            // Rasten von Touren als Public Variable, da nur Alle auf einmal
            // ankommen und nur bei Bedarf nochmal die Touren vom Server zu requesten.
            App.Drivings = lDrivings;
            // Verbindungsaktiv zurücksetzen wegen Send/Receive Schlössle
            App.ConnectionActive = false;
            // App.Drivings holds this same list object, so changes a caller makes to it are
            // visible through App.Drivings.
            return lDrivings;
        }
        // Kontakte abholen
        public async Task<List<ContactItem>> ContactsAsync()
        {
            // After a failed or non-success request this stays empty, so App.Contacts also stays
            // empty and the next call asks the server again.
            List<ContactItem> lContact = new List<ContactItem>();
            // Kontaktdaten nur einmal holen, dann App Memory nutzen
            if (App.Contacts.Count == 0)
            {
                var uri = new Uri(string.Format(RestUrlContact, string.Empty, App.ServiceToken));
                try
                {
                    HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();
                        lContact = JsonConvert.DeserializeObject<List<ContactItem>>(content);
                    }
                }
                catch (Exception ex)
                {
                    // Error from the service
                }
                // Contacts List in ein Private Environmentlist umspeichern
                if (App.Contacts.Count == 0)
                {
                    // The count is checked again after the await, so if another call filled
                    // App.Contacts in the meantime, its contacts are not appended a second time.
                    foreach (var lItem in lContact)
                    {
                        App.Contacts.Add(lItem);
                    }
                }
            }
            // The shared App.Contacts list itself is returned, so edits by the caller change the
            // cache.
            return App.Contacts;
        }

        // Ausgänge aller Touren abholen
        public async Task<List<DepartureItem>> RefreshDataAsync()
        {
            Items = new List<DepartureItem>();
           var uri = new Uri(string.Format(RestUrlDeparture, string.Empty, App.ServiceToken));
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<DepartureItem>>(content);
                    return Items;
                }
            }
            catch (Exception ex)
            {
                // Error from the service
            }
            return Items;
        }

        // Tourdaten speicher
        public async Task SaveDrivingItemAsync(DrivingItem rItem)
        {
            // The tour text is the path key: a driving with Tour "T1" and the token "abc" is sent
            // to "Driving/T1?Token=abc" below BaseAddressAPI.
            var uri = new Uri(string.Format(RestUrlDriving, "/" + rItem.Tour, App.ServiceToken));
            # region Daten aus Ausgang in Transferobjekt schreiben
            // Only the fields copied below are serialized. Description is not copied, so the
            // request carries the value a new DrivingItem holds rather than the one in rItem.
            DrivingItem lTrans = new DrivingItem();
            lTrans.Id = rItem.Id;
            lTrans.DrivingDay = rItem.DrivingDay;
            lTrans.Route = rItem.Route;
            lTrans.Tour = rItem.Tour;
            lTrans.Distribution = rItem.Distribution;
            lTrans.PrepareTime = rItem.PrepareTime;
            lTrans.DepartureTime = rItem.DepartureTime;
            lTrans.EndTime = rItem.EndTime;
            lTrans.State = rItem.State;
            lTrans.Comment = rItem.Comment;
            # endregion
            string json = JsonConvert.SerializeObject(lTrans);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            // Unlike the read methods, this has no catch, so network errors and the status check
            // below reach the caller as exceptions.
            HttpResponseMessage response = await client.PutAsync(uri, content);

            // Ein abgelehntes Speichern ist ein Fehler
            response.EnsureSuccessStatusCode();
        }

        // Userdaten an den Server speichern
        public async Task SaveUserItemAsync(UserItem rItem)
        {
            // The user is sent to the collection address without an id, and the whole UserItem is
            // serialized as given.
            var uri = new Uri(string.Format(RestUrlUser, string.Empty, App.ServiceToken));
            string json = JsonConvert.SerializeObject(rItem);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PutAsync(uri, content);

            // Ein abgelehntes Speichern ist ein Fehler
            response.EnsureSuccessStatusCode();
        }


        // Ausgangsdaten an den Server speichern
        public async Task SaveDepartureItemAsync(DepartureItem rItem, bool isNewItem = false)
        {
            // New and existing departures use the same "/Id" address; only the HTTP verb below
            // differs.
            var uri = new Uri(string.Format(RestUrlDeparture, "/" + rItem.Id, App.ServiceToken));

            # region Daten aus Ausgang in Transferobjekt schreiben
            // The transfer copy limits the JSON to the nine fields assigned below.
            DepartureItem lTrans = new DepartureItem();
            lTrans.Id = rItem.Id;
            lTrans.Token = rItem.Token;
            lTrans.DeliveryDay = rItem.DeliveryDay;
            lTrans.Route = rItem.Route;
            lTrans.Tour = rItem.Tour;
            lTrans.Description = rItem.Description;
            lTrans.DepartureTime = rItem.DepartureTime;
            lTrans.Departed = rItem.Departed;
            lTrans.DriverContact = rItem.DriverContact;
            # endregion
            string json = JsonConvert.SerializeObject(lTrans);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = null;
            // POST creates and PUT updates; the default false for isNewItem means an update.
            if (isNewItem)
            {
                response = await client.PostAsync(uri, content);
            }
            else
            {
                response = await client.PutAsync(uri, content);
            }

            // Ein abgelehntes Speichern ist ein Fehler
            response.EnsureSuccessStatusCode();
        }

        public async Task DeleteDepartureItemAsync(string id)
        {
            // For id "42" and the token "abc", the DELETE goes to "Departure/42?Token=abc" below
            // BaseAddressAPI.
            var uri = new Uri(string.Format(RestUrlDeparture, "/" + id, App.ServiceToken));
            var response = await client.DeleteAsync(uri);

            // Ein abgelehntes Löschen ist ein Fehler
            response.EnsureSuccessStatusCode();
        }
    }
}
