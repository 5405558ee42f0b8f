/*
 * An exception that carries a ServiceExceptionError code in its error field. Its message is the
 * code's name, followed by a space and the extra text when one is given, as in "Unknown x".
 */
using System;

public class ServiceException : Exception
{
    public ServiceExceptionError error;
    
    public ServiceException(ServiceExceptionError error) : base(error.ToString())
    {
        this.error = error;
    }

    public ServiceException(ServiceExceptionError error, string message) : base(error.ToString() + " " + message)
    {
        this.error = error;
    }

    public ServiceException(ServiceExceptionError error, Exception inner) : base(error.ToString(), inner)
    {
        this.error = error;
    }

    public ServiceException(ServiceExceptionError error, string message, Exception inner) : base(error.ToString() + " " + message, inner)
    {
        this.error = error;
    }
}
