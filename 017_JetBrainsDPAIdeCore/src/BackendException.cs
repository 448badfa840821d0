/*
 * Wraps a backend ExceptionText: its short message becomes the exception Message, and its full
 * text is kept, attached as exception data and appended by ToString.
 */
using System;
using JetBrains.Common.Util.Exceptions;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core
{
  public class BackendException : Exception
  {
    private readonly string myFullText;

    public BackendException(ExceptionText exceptionText)
      : base(exceptionText.Message) {
      this.myFullText = exceptionText.FullText;
      this.AddSimpleData<BackendException>("BackendExceptionData", this.myFullText);
    }

    public override string ToString() {
      return base.ToString() + "\n" + this.myFullText;
    }
  }
}
