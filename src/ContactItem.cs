/*
 * Data record for one contact, filled from the JSON of the Contact endpoint.
 */
namespace BRARERIX
{
    public class ContactItem
    {
        public string ContactNo { get; set; }
        public string CompanyNo { get; set; }
        public string Name { get; set; }
    }
}
