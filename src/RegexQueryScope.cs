using SubHubWpf.Support;

namespace SubHubWpf
{
    /// <summary>
    /// for determining whether the regex should be run on the full subtitle or the annotation-less subtitle
    /// </summary>
    public enum RegexQueryScope
    {
        /// <summary>
        /// Both runs the regex on the full text and on the text without formatting codes.
        /// </summary>
        Text,
        TextWithoutCodes,
        Both
    }

    /// <summary>
    /// for determining drawing priority of list items
    /// </summary>
    public enum RegexQueryStatus
    {
        /// <summary>
        /// Entries run from user replacement queries down to built-in queries that only match.
        /// </summary>
        UserQueryReplacement,
        BuiltInQueryReplacement,
        UserQueryOnly,
        BuiltInQueryOnly
    }
}
