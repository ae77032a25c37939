namespace PelraVio.AppVSuite.DuplicateRootDetector
{
  /// <summary>
  /// Used to pass information about the status of a search.
  /// </summary>
  public class SearchStatus
  {
    /// <summary>
    /// current search status message
    /// </summary>
    private string message;


    /// <summary>
    /// Initializes a new instance of the <see cref="SearchStatus"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public SearchStatus(string message)
    {
      // Kept as given, null included; the setter may replace it while the object is shared.
      this.message = message;
    }


    /// <summary>
    /// The status message.
    /// </summary>
    public string StatusMessage
    {
      get { return this.message; }
      set { this.message = value; }
    }
  } // class
} // namespace
