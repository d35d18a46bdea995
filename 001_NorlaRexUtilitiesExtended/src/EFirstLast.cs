/*
 * Enumerates three choices: the first item, the last, or both.
 */
namespace NorlaRex.Utilities.Extended
{
	    public enum EFirstLast
    {
        First,
        Last,
        /// <summary>
        /// Value 2, a separate member, since First|Last equals Last.
        /// </summary>
        Both
    }
}
