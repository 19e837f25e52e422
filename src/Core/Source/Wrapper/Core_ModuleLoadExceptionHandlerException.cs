/*
 * Extends the module-load exception with a second, nested exception carried beside the primary
 * inner exception. The nested exception survives serialization because GetObjectData writes it
 * under the key "NestedException" and the protected constructor reads it back under the same key,
 * so the two strings must stay identical. ToString lays out type, message, primary exception and
 * nested exception in one block.
 */
namespace CrtImplementationDetails
{
    using System;
    using System.Runtime.Serialization;
    using System.Security;

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders: {0} exception type, {1} message, {2} inner (primary) exception text, {3}
        /// nested exception text.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        private Exception m_NestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Runs after the base constructor has restored the standard Exception fields; the key
            // must match the one written in GetObjectData.
            this.NestedException = (Exception) info.GetValue("NestedException", typeof(Exception));
            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public Exception NestedException
        {
            get
            {
                return this.m_NestedException;
            }
            set
            {
                this.m_NestedException = value;
            }
        }

        public override string ToString()
        {
            object[] args = new object[4];
            string message;
            string exception;
            args[0] = base.GetType();
            // A null message, inner exception or nested exception each becomes an empty string, so
            // Format gets four non-null arguments.
            if (base.Message != null)
            {
                message = base.Message;
            }
            else
            {
                message = string.Empty;
            }
            args[1] = message;
            if (base.InnerException != null)
            {
                exception = base.InnerException.ToString();
            }
            else
            {
                exception = string.Empty;
            }
            args[2] = exception;
            if (this.NestedException != null)
            {
                exception = this.NestedException.ToString();
            }
            else
            {
                exception = string.Empty;
            }
            args[3] = exception;
            // For example, with no inner or nested exception, both framed sections appear with
            // empty bodies between their start and end markers.
            string s = string.Format(formatString, args);
            GC.KeepAlive(this);
            return s;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Base data is written first, then the nested exception under the key the
            // deserialization constructor reads.
            info.AddValue("NestedException", this.NestedException, typeof(Exception));
            GC.KeepAlive(this);
        }
    }
}
