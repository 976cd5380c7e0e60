namespace DalnoLia.Models
{
    /// <summary>
    /// A fan account, stored in the root Fans collection.
    /// </summary>
    public class FanFirebase
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ProfileImage { get; set; }
    }
}
