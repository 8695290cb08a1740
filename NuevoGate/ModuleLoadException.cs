/*
 * Exceptions for a failed module load, with or without an inner exception; the handler variant
 * adds a settable NestedException typed as object, so the nested value need not be an Exception.
 */
using System;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, object nestedException) : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public object NestedException { get; set; }
    }
}
