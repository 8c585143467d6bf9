// Stand-in for the DentalConfig library's OpResult, written from this program's calls: the result
// of an operation, holding either its value or the error that stopped it.
using System;
using System.Runtime.ExceptionServices;
using DentalConfig.Utils;

namespace DentalConfig
{
    public class OpResult
    {
        public Exception Error { get; internal set; }

        public bool Success => Error == null;

        public string GetErrorMessage()
        {
            return Error?.GetExceptionMessageIncludingInnerExceptions() ?? "";
        }

        public void ThrowFirstError()
        {
            if (Error != null)
                ExceptionDispatchInfo.Capture(Error).Throw();
        }

        public static OpResult<T> FromSuccess<T>(T value)
        {
            return new OpResult<T> { Result = value };
        }

        public static OpResult<T> FromError<T>(Exception error)
        {
            return new OpResult<T> { Error = error ?? new Exception("Unknown error") };
        }
    }

    public class OpResult<T> : OpResult
    {
        public T Result { get; internal set; }
    }
}
