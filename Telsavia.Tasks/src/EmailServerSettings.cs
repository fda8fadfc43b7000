using System;
using System.Linq;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Holds Email server settings
    /// </summary>
    public class EmailServerSettings
    {
        /// <summary>
        /// The name of the Server to use
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// The port to connect on (i.e. 25)
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// True if should use SSL for the communication
        /// </summary>
        public bool UseSSL { get; set; }

        /// <summary>
        /// The name of a user with access to send from the Server
        /// </summary>
        public string AuthUser { get; set; }

        /// <summary>
        /// The password for that user
        /// </summary>
        public string AuthPassword { get; set; }

        /// <summary>
        /// True if should use a shared network account
        /// </summary>
        public bool UseDefaultCreds { get; internal set; }

        /// <summary>
        /// True if should not use default/network account for auth
        /// </summary>
        public bool UseSpecificCredentials { get { return !UseDefaultCreds; } }

        /// <summary>
        /// Prepare an Email server config object, with defaults
        /// </summary>
        public  EmailServerSettings()
        {
            // The defaults are port 25, no TLS and default credentials, so Authenticate is not
            // called unless UseDefaultCreds is cleared.
            this.Port = 25;
            this.UseSSL = false;
            UseDefaultCreds = true;
        }

        /// <summary>
        /// Check to make sure we are ok to contact the server
        /// </summary>
        public void CheckValid()
        {
            if (string.IsNullOrEmpty(this.ServerName))
            {
                throw new System.ArgumentException("The Email Server Name cannot be empty!");
            }

            // Port 0 passes this check.
            if (this.Port < 0)
            {
                throw new System.ArgumentException("The port must be positive, and preferably 25 or above");
            }

            if (this.UseSpecificCredentials)
            {
                if (string.IsNullOrEmpty(this.AuthUser))
                {
                    throw new System.ArgumentException("If 'Use Authorization' is set for Email, you must specify a valid user name");
                }

                // An empty password is accepted and only null is rejected, while the user name
                // must be non-empty.
                if (this.AuthPassword == null)
                {
                    throw new System.ArgumentException("If 'Use Authorization' is set for Email, you must specify a password");
                }
            }
        }

        /// <summary>
        /// Get a 1 line string
        /// </summary>
        public override string ToString()
        {
            // The password itself is never included; it is shown as "***".
            return string.Format("Email Settings: {0}:{1} (SSL:{2})(Auth:{3})", this.ServerName, this.Port, this.UseSSL, this.UseSpecificCredentials ? "Yes/" + this.AuthUser + "/***" : "No");
        }
    }
}
