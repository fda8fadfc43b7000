namespace DalrafenADSynch {
    /// <summary>
    /// One person read from the directory.
    /// </summary>
    public class DirectoryUser {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }
}
