namespace ObsaDex.CloudServices.Api.Apis.Errors
{
    using System;
    using System.Collections;
    using Library.Model;

    /// <summary>
    /// The library refused a destination's credentials: the user must sign in to it again.
    /// </summary>
    public class UpdateAuthCredentialsException : Exception, IDisplayErrorMessage
    {
        /// <summary>
        /// The destination may be null. Then every handler is offered the exception.
        /// </summary>
        public UpdateAuthCredentialsException(Destination destination, string message)
            : base(message)
        {
            Destination = destination;
        }

        public Destination Destination { get; private set; }

        /// <summary>
        /// Hands the exception to the handler (an object with HandleAuthCredentialException(UpdateAuthCredentialsException))
        /// that shows the refused destination; true when one took it, else the given command is run.
        /// </summary>
        public static bool HandleAuthCredentialException(UpdateAuthCredentialsException ex, IEnumerable handlers, object productDestinationCallback, object commandToCall)
        {
            // Returns false without running the command.
            if (ex == null || handlers == null)
            {
                return false;
            }

            foreach (var handler in handlers)
            {
                // Handlers are matched by reflection, not an interface. A handler needs a public
                // Destination property and a public
                // HandleAuthCredentialException(UpdateAuthCredentialsException) returning bool.
                var type = handler.GetType();
                var destinationProperty = type.GetProperty("Destination");
                var destination = destinationProperty != null ? destinationProperty.GetValue(handler, null) as Destination : null;
                // With a destination set, only handlers whose Destination has the same Id are
                // asked. Handlers without that property are skipped.
                if (ex.Destination != null && (destination == null || destination.Id != ex.Destination.Id))
                {
                    continue;
                }

                var handle = type.GetMethod("HandleAuthCredentialException", new[] { typeof(UpdateAuthCredentialsException) });
                // The method must return bool. The first true ends the loop, so the order of
                // handlers decides who handles it.
                if (handle != null && (bool)handle.Invoke(handler, new object[] { ex }))
                {
                    return true;
                }
            }

            // Reached only when no handler returned true. It returns false even after running the
            // command. The command is skipped unless it is an ICommand that CanExecute with
            // productDestinationCallback.
            var command = commandToCall as System.Windows.Input.ICommand;
            if (command != null && command.CanExecute(productDestinationCallback))
            {
                command.Execute(productDestinationCallback);
            }

            return false;
        }
    }
}
