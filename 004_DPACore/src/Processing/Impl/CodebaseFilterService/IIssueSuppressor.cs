/*
 * Tells whether an attribute filter suppresses an issue for the given check and message ids.
 */
using DPA.Core.Model;

namespace DPA.Core.Processing.Impl.CodebaseFilterService {
  public interface IIssueSuppressor {
    bool SuppressedByAttributeFilter(Issue issue, string checkId, string messageId);
  }
}
