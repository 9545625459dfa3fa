using System;

namespace Sybase.Client
{
    /// <summary>
    /// Provides data for the event that is associated with informational messages
    /// </summary>
    public sealed class SybaseInfoMessageEventArgs : System.EventArgs
    {
        internal const String RevisionTag = "$Revision:   1.10.5.0  $";

        private SybaseErrorCollection _Errors;
        private String _Message;
        private String _Source;

        /// <summary>
        /// SybaseInfoMessageEventArgs constructor
        /// </summary>
        /// <param name="Errors">SybaseErrorCollection</param>
        internal SybaseInfoMessageEventArgs(SybaseErrorCollection Errors)
        {
            // The first error supplies the message text, so the collection must not be empty.
            this.SetErrors(Errors);
            this.SetMessage(Errors[0].Message);
            this.SetSource(SybaseStrings.SOURCE_NAME);
        }

        /// <summary>
        /// SybaseInfoMessageEventArgs constructor
        /// </summary>
        /// <param name="Error">String</param>
        internal SybaseInfoMessageEventArgs(String Error)
        {
            // A lone message string is wrapped in a one-item collection. That way Errors always
            // has at least one entry, matching the other constructor.
            SybaseErrorCollection sybaseerrorcollection = new SybaseErrorCollection();
            SybaseError sybaseerror = new SybaseError();
            sybaseerror.SetMessage(Error);
            sybaseerrorcollection.Add(sybaseerror);

            this.SetErrors(sybaseerrorcollection);
            this.SetMessage(sybaseerror.Message);
            this.SetSource(SybaseStrings.SOURCE_NAME);
        }

        /// <summary>
        /// Indicates warnings generated when sending Transact-SQL 
        /// statements to a Sybase database
        /// </summary>
        public SybaseErrorCollection Errors
        {
            get { return _Errors; }
        }

        /// <summary>
        /// Return message information
        /// </summary>
        public String Message
        {
            get { return _Message; }
        }

        /// <summary>
        /// Returns information about the provider of the infomational message
        /// </summary>
        public String Source
        {
            get { return _Source; }
        }

        /// <summary>
        /// Set the Source property
        /// </summary>
        /// <param name="Source">Source</param>
        internal void SetSource(String Source) { _Source = Source; }

        /// <summary>
        /// Set the Message property
        /// </summary>
        /// <param name="Message">Message</param>
        internal void SetMessage(String Message) { _Message = Message; }

        /// <summary>
        /// Set the Errors property
        /// </summary>
        /// <param name="Errors">Errors</param>
        internal void SetErrors(SybaseErrorCollection Errors) { _Errors = Errors; }

    }
}
