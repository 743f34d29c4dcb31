/*
 * Event data for a failed operation. It holds the exception, the operation context, and start and
 * finish times, but only the exception and context have public getters.
 */
using System;

namespace App
{
    internal class FailureEventArgs : EventArgs
    {
        internal System.Exception error;
        internal OperationContext operation;
        internal DateTime startedAt;
        internal DateTime finishedAt;

        /// <summary>
        /// The constructor sets nothing, so all data arrives through the internal fields.
        /// </summary>
        internal FailureEventArgs()
        {
        }

        public OperationContext Context
        {
            get
            {
                return operation;
            }
        }

        public System.Exception Exception
        {
            get
            {
                return error;
            }
        }
    }
}
