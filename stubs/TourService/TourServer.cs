// Stand-in for the company's tour webservice that the app's RestService calls (Login, User,
// Driving, Contact, Departure under .../api/). A small HTTP server on 127.0.0.1 with an in-memory
// store seeded from seed.json: it checks logins, hands out tokens and keeps what the app saves.
using System.Net;
using System.Text;
using System.Text.Json;

namespace TourService
{
    public class User
    {
        public string Mandant { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
    }

    public class Driving
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public DateTime DrivingDay { get; set; }
        public string Distribution { get; set; }
        public string Route { get; set; }
        public string Tour { get; set; }
        public string Description { get; set; }
        public DateTime PrepareTime { get; set; }
        public DateTime DepartureTime { get; set; }
        public DateTime EndTime { get; set; }
        public int State { get; set; }
        public string Comment { get; set; }
    }

    public class Contact
    {
        public string Mandant { get; set; }
        public string ContactNo { get; set; }
        public string CompanyNo { get; set; }
        public string Name { get; set; }
    }

    public class Departure
    {
        public string Mandant { get; set; }
        public string Id { get; set; }
        public string Token { get; set; }
        public DateTime DeliveryDay { get; set; }
        public string Route { get; set; }
        public string Tour { get; set; }
        public string Description { get; set; }
        public DateTime DepartureTime { get; set; }
        public bool Departed { get; set; }
        public string DriverContact { get; set; }
    }

    public class Store
    {
        public List<User> Users { get; set; } = new();
        public List<Driving> Drivings { get; set; } = new();
        public List<Contact> Contacts { get; set; } = new();
        public List<Departure> Departures { get; set; } = new();

        /// <summary>The seed describes today's plan: its tours and departures are dated today.</summary>
        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
            store.Drivings.ForEach(d => d.DrivingDay = DateTime.Today);
            store.Departures.ForEach(d => d.DeliveryDay = DateTime.Today);
            return store;
        }
    }

    public class TourServer
    {
        readonly HttpListener listener = new();
        readonly Dictionary<string, User> tokens = new();
        Store store;

        /// <summary>What the server answers from; a new store forgets what was saved and the tokens.</summary>
        public Store Store
        {
            get => store;
            set { lock (tokens) { store = value; tokens.Clear(); } }
        }

        public TourServer(Store store, int port)
        {
            this.store = store;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/api/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Answer(context));
                }
            });
        }

        public void Stop() => listener.Close();

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            int status = 200;
            object result = null;
            try
            {
                // "Driving/4711" gives the resource "Driving" and the key "4711".
                var parts = request.Url.AbsolutePath.Substring("/api/".Length).Split('/', 2);
                string resource = parts[0], key = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : null;
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (tokens)
                {
                    if (resource == "Login" && request.HttpMethod == "GET")
                        (status, result) = Login(request.QueryString["User"], request.QueryString["Passphrase"], request.QueryString["Mandant"]);
                    else if (!tokens.TryGetValue(request.QueryString["Token"] ?? "", out var user))
                        (status, result) = (401, "unbekannter Token");
                    else
                        (status, result) = Serve(user, request.HttpMethod + " " + resource, key, body);
                }
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException)
            {
                (status, result) = (400, e.Message);
            }
            Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} -> {status}");
            context.Response.StatusCode = status;
            var bytes = JsonSerializer.SerializeToUtf8Bytes(result);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        /// <summary>An unknown Mandant is refused; a wrong user or password gets an empty token.</summary>
        (int, object) Login(string username, string password, string mandant)
        {
            if (!store.Users.Any(u => u.Mandant == mandant))
                return (404, "unbekannter Mandant");
            var user = store.Users.FirstOrDefault(u => u.Mandant == mandant && u.Username == username && u.Password == password);
            if (user == null)
                return (200, new[] { new { Id = 0, Token = "" } });
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            return (200, new[] { new { Id = tokens.Count, Token = token } });
        }

        (int, object) Serve(User user, string call, string key, string body)
        {
            switch (call)
            {
                case "GET User":
                    return (200, user);
                case "PUT User":
                    var changed = JsonSerializer.Deserialize<User>(body);
                    user.Name = changed.Name;
                    user.Password = changed.Password;
                    return (200, user);
                case "GET Driving":
                    return (200, store.Drivings.Where(d => d.Username == user.Username && d.DrivingDay == DateTime.Today).ToList());
                case "PUT Driving":
                    var driving = store.Drivings.FirstOrDefault(d => d.Username == user.Username && d.Tour == key);
                    if (driving == null)
                        return (404, "unbekannte Tour");
                    var sent = JsonSerializer.Deserialize<Driving>(body);
                    driving.PrepareTime = sent.PrepareTime;
                    driving.DepartureTime = sent.DepartureTime;
                    driving.EndTime = sent.EndTime;
                    driving.State = sent.State;
                    driving.Comment = sent.Comment;
                    return (200, driving);
                case "GET Contact":
                    return (200, store.Contacts.Where(c => c.Mandant == user.Mandant).ToList());
                case "GET Departure":
                    return (200, store.Departures.Where(d => d.Mandant == user.Mandant).ToList());
            }
            var departure = store.Departures.FirstOrDefault(d => d.Mandant == user.Mandant && d.Id == key);
            switch (call)
            {
                case "POST Departure" when departure == null && key != null:
                    departure = JsonSerializer.Deserialize<Departure>(body);
                    departure.Id = key;
                    departure.Mandant = user.Mandant;
                    store.Departures.Add(departure);
                    return (200, departure);
                case "PUT Departure" when departure != null:
                    var stored = JsonSerializer.Deserialize<Departure>(body);
                    stored.Id = key;
                    stored.Mandant = user.Mandant;
                    store.Departures[store.Departures.IndexOf(departure)] = stored;
                    return (200, stored);
                case "DELETE Departure" when departure != null:
                    store.Departures.Remove(departure);
                    return (200, departure);
                case "POST Departure":
                    return (409, "Abfahrt gibt es schon");
                case "PUT Departure":
                case "DELETE Departure":
                    return (404, "unbekannte Abfahrt");
            }
            return (404, "unbekannter Aufruf");
        }
    }
}
