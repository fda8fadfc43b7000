/*
 * Exception types for sign-in failures and for token and webhook errors. The sign-in types derive
 * from AuthenticationException, which can also carry how many login attempts remain.
 */
using System;

namespace AdministratorConsole.Core.Models.Exceptions
{
    public class AccountDisabledException : AuthenticationException
    {
        public AccountDisabledException(string message)
        : base(message) {}
    }

    public class AccountExpiredException : AuthenticationException
    {
        public AccountExpiredException(string message)
        : base(message) {}
    }

    public class ActiveDirectoryUserException : AuthenticationException
    {
        public ActiveDirectoryUserException(string message)
        : base(message) {}
    }

    public class DalrafenUserException : AuthenticationException
    {
        public DalrafenUserException(string message)
        : base(message) {}

        /// <summary>
        /// The only subclass that passes an attempts count on to the base class.
        /// </summary>
        public DalrafenUserException(string message, int loginAttemptsLeft)
            : base(message, loginAttemptsLeft) {}
    }

    public class AuthenticationException : Exception
    {
        /// <summary>
        /// Left at 0 by the message-only constructor, so 0 can also mean no count was given.
        /// </summary>
        public int LoginAttemptsLeft { get; set; }

        public AuthenticationException(string message)
        : base(message) {}

        public AuthenticationException(string message, int loginAttemptsLeft)
        : base(message) => LoginAttemptsLeft = loginAttemptsLeft;
    }

    /// <summary>
    /// Derives directly from Exception, so a catch for AuthenticationException does not catch it.
    /// </summary>
    public class InvalidTokenException : Exception
    {
        public InvalidTokenException(string message) : base(message) { }
    }

    public class WebhookException : Exception
    {
        public WebhookException(string message) : base(message) { }
    }
}
