/*
 * Exception for a server status that no more specific case handles; it keeps the failing response
 * when one is given.
 */
using System;
using RestSharp.Portable;

namespace ObsaDex.CloudServices.Sdk.Common
{
    public class UnexpectedServerResponseException : Exception
    {
        /// <summary>
        /// Only the constructor that takes a response sets this, so it is null when any other
        /// constructor is used.
        /// </summary>
        public IRestResponse Response { get; private set; }

        public UnexpectedServerResponseException()
        {
        }

        public UnexpectedServerResponseException(string message)
            : base(message)
        {
        }

        public UnexpectedServerResponseException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public UnexpectedServerResponseException(string message, IRestResponse response)
            : base(message)
        {
            Response = response;
        }
    }
}
