using System;

namespace Dalrafen.ProjectUtility.Objects
{
    /// <summary>A stored OAuth token (BIM360) as the tool shows and hands it on.</summary>
    internal class OAuthToken
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? Expires { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
