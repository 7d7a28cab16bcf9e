/*
 * Base exception for failures in the Python wrapper layer; the parameterless form supplies a fixed
 * generic message.
 */
using System;


namespace DortaTor.Vector.Scripting.Python {

  public class PyException: Exception {

    public PyException(string message, Exception innerException) : base(message, innerException) {
    }

    public PyException(string message) : base(message) {
    }

    public PyException() : this("Unknown python error occurred.") {
    }
  }
}
