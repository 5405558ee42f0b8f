/*
 * Exception that takes only a message and passes it straight to System.Exception.
 */
using System;

public class GraphException : System.Exception {
    public GraphException(string message) : base(message) { }
}
