/*
 * Carries an SQLite error's message and keeps the error itself as InnerException.
 */
using System;

namespace Zalriza.DBUtility
{
    public class MySQLiteException : Exception
    {
        public MySQLiteException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
