using System;

namespace PelraVio.AppVSuite.DuplicateRootDetector
{
  /// <summary>
  /// Case insensitive comparison object that can be passed to a predicate 
  /// function for finding values in collections.
  /// </summary>
  /// 
  internal class CaseInsensitiveFind
  {
    /// <summary>
    /// Reference value for findind a string
    /// </summary>
    private string textToFind;


    /// <summary>
    /// Initializes a new instance of the <see cref="CaseInsensitiveFind"/> class.
    /// </summary>
    /// <param name="text">The text to find.</param>
    public CaseInsensitiveFind(string text)
    {
      // Stored as given, null included; the setter can replace it later, so readers see the latest
      // message.
      this.textToFind = text;
    }


    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    public string Text
    {
      get { return this.textToFind; }
      set { this.textToFind = value; }
    }


    /// <summary>
    /// Gets the function match.
    /// </summary>
    /// <value>The function match.</value>
    public Predicate<string> Match
    {
      // A new delegate is made on each read, but all are bound to this instance, so changing Text
      // later changes what earlier predicates match.
      get { return new Predicate<string>(IsMatch); }
    }

    /// <summary>
    /// Determines whether the specified comparison value is a match to the contained value.
    /// </summary>
    /// <param name="compareToValue">The compare to value.</param>
    /// <returns>
    ///   <c>true</c> if the specified comparison value is a match; otherwise, <c>false</c>.
    /// </returns>
    private bool IsMatch(string compareToValue)
    {
      // Invariant culture, case ignored; a null textToFind matches only null entries, as
      // String.Compare treats two nulls as equal.
      return (String.Compare(this.textToFind, compareToValue, StringComparison.InvariantCultureIgnoreCase) == 0);
    }
  } // class
} // namespace
