/*
 * Four exception types report faults in a wizard's page setup. None of them adds state of its own;
 * each only forwards the usual four System.Exception constructor forms (empty, message, message
 * with inner exception, serialization data) to the base class, so callers can catch each fault
 * separately by type.
 */
using System;
using System.Runtime.Serialization;


namespace TarpanNET.Controls.Wizard
{
    /// <summary>
    /// Исключение возникает тогда, когда не указано ни одной страницы и ниодной финишной страницы
    /// </summary>
    public class FinishPageNotIndicate : System.Exception
    {
         /// <summary>
         /// With no message given, Message falls back to the base class's default text.
         /// </summary>
         public FinishPageNotIndicate()
        {
        }
        public FinishPageNotIndicate(string message)
        : base(message)
        {
        }

        /// <summary>
        /// The inner exception is handed to the base and exposed as InnerException, which keeps the
        /// original cause in the chain.
        /// </summary>
        public FinishPageNotIndicate(string message, System.Exception innerException)
        : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds message and inner exception from serialized data through the base constructor.
        /// </summary>
        public FinishPageNotIndicate(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    /// <summary>
    /// Исключение возникает тогда, когда не указано стартовой страницы
    /// </summary>
    public class WellcomePageNotIndicate : System.Exception
    {
        public WellcomePageNotIndicate()
        {
        }
        public WellcomePageNotIndicate(string message)
        : base(message)
        {
        }

        public WellcomePageNotIndicate(string message, System.Exception innerException)
        : base(message, innerException)
        {
        }

        public WellcomePageNotIndicate(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    /// <summary>
    /// Carries nothing beyond the base Exception, so any detail about which page is wrong must
    /// travel in the message.
    /// </summary>
    public class PageIndicateNotCorrectly : System.Exception
    {
         public PageIndicateNotCorrectly()
        {
        }
        public PageIndicateNotCorrectly(string message)
        : base(message)
        {
        }

        public PageIndicateNotCorrectly(string message, System.Exception innerException)
        : base(message, innerException)
        {
        }

        public PageIndicateNotCorrectly(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    /// <summary>
    /// Built the same way as the other three types.
    /// </summary>
    public class TwoPagesIsIdentical : System.Exception
    {
         public TwoPagesIsIdentical()
        {
        }
        public TwoPagesIsIdentical(string message)
        : base(message)
        {
        }

        public TwoPagesIsIdentical(string message, System.Exception innerException)
        : base(message, innerException)
        {
        }

        public TwoPagesIsIdentical(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

}
