using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
    public partial class SAMLAuthenticated
    {
        private string _RevitUserEmail;

        /// <summary>
        /// The e-mail of the user the SAML sign-in authenticated; empty while the sign-in has not
        /// completed.
        /// </summary>
        [Column(Storage = "_RevitUserEmail", DbType = "NVarChar(250)")]
        public string RevitUserEmail
        {
            get { return _RevitUserEmail; }
            set
            {
                if (_RevitUserEmail != value)
                {
                    SendPropertyChanging();
                    _RevitUserEmail = value;
                    SendPropertyChanged("RevitUserEmail");
                }
            }
        }
    }
}
