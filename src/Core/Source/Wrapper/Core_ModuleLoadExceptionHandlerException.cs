namespace CrtImplementationDetails
{
    using System;
    using System.Runtime.Serialization;
    using System.Security;

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        private Exception m_NestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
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
            string innerException;
            string nestedException;
            Type type = base.GetType();
            args[0] = type;
            if (base.Message != null)
            {
                innerException = base.Message;
            }
            else
            {
                innerException = string.Empty;
            }
            args[1] = innerException;
            if (base.InnerException != null)
            {
                nestedException = base.InnerException.ToString();
            }
            else
            {
                nestedException = string.Empty;
            }
            args[2] = nestedException;
            if (this.NestedException != null)
            {
                nestedException = this.NestedException.ToString();
            }
            else
            {
                nestedException = string.Empty;
            }
            args[3] = nestedException;
            string s = string.Format("\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n", args);
            GC.KeepAlive(this);
            return s;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", this.NestedException, typeof(Exception));
            GC.KeepAlive(this);
        }
    }
}
