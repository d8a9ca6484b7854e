/*
 * Collects exceptions that were tolerated and rethrows them as one chain when a fatal one arrives.
 * ThrowException adds the final exception and wraps each entry from last to first, then clears the
 * list.
 */
using System;
using System.Collections.Generic;

namespace Alphard.Client
{
    class ExceptionPooler
    {
        private List<Exception> exceptionList = new List<Exception>();

        int exceptionIndex = 0;
        public void Pool(Exception ex)
        {
            exceptionList.Add(ex); 
        }

        /// <summary>
        /// With A and B pooled and C thrown, the outer exception reads "Exception pooled 0 : "
        /// followed by A's message. Its inner exceptions are index 1 for B, then index 2 for C, and
        /// innermost is C itself. Only the last original exception is kept; the earlier ones
        /// survive as messages only.
        /// </summary>
        public void ThrowException(Exception ex)
        {
            Pool(ex);

            Exception exceptionToThrow = null;
            for (int i = exceptionList.Count - 1; i >= 0; i-- )
            {
                Exception exceptionItem = exceptionList[i];
                // The index is stored before wrapping because CreateIndexMessage reads this field.
                exceptionIndex = i;
                exceptionToThrow = CreateExceptionLink(exceptionToThrow, exceptionItem);                             
            }
            
            Clear();

            throw exceptionToThrow;
        }

        private Exception CreateExceptionLink(Exception exceptionToThrow, Exception exceptionItem)
        {
            string exMessage = CreateIndexMessage() + exceptionItem.Message + "###";
            if (exceptionToThrow != null)
                return new Exception(exMessage, exceptionToThrow);
            else return new Exception(exMessage, exceptionItem);
        }

        public void Clear()
        {
            exceptionList.Clear();
        }

        private string CreateIndexMessage()
        {
            return "Exception pooled " + exceptionIndex.ToString() + " : ";
        }
    }
}
