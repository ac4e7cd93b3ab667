using System;
using System.Data;

namespace Common
{
    /// <summary>A failure of the data-access layer, with the DataSet that was being written.</summary>
    public class DALException : Exception
    {
        public DALException(string message, Exception inner, DataSet ds)
            : base(message, inner)
        {
            DataSet = ds;
        }

        public DataSet DataSet { get; private set; }
    }
}
