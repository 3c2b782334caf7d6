namespace SubHubWpf
{
    /// <summary>
    /// a class used to categorize the status of a file that has been queried
    /// </summary>
    public enum PresetFileQueryType
    {
        /// <summary>
        /// File-level categories; the FileEncoding values follow the encoding names shown by
        /// FileEncodingConverter, plus big-endian UTF-32.
        /// </summary>
        AllFiles,
        Filter_FileName,
        Path_TooLong,
        Status_Unsavable,
        Status_FileModifiedAfterLoad,
        Status_UnloadableFiles,
        Status_FilesWithErrors,
        Status_FilesWithWarnings,
        FileEncoding_Ansi,
        FileEncoding_Utf8,
        FileEncoding_Utf16,
        FileEncoding_Utf16be,
        FileEncoding_Utf32,
        FileEncoding_Utf32be,
        FileEncoding_AlternateCodePage,
        /// <summary>
        /// The newline categories match the values of NewlineType.
        /// </summary>
        FileNewlineType_Windows,
        FileNewlineType_Linux,
        FileNewlineType_Mac,
        FileNewlineType_Mixed,
        FileNewlineType_Unknown
    }

    /// <summary>
    /// a class used to categorize the state of a item that has been queried
    /// </summary>
    public enum PresetItemQueryType
    {
        /// <summary>
        /// Item-level categories, grouped by name prefix into text filter, edit status, timing,
        /// line count and formatting checks.
        /// </summary>
        Filter_ItemText,
        // Status
        Status_Modified,
        Timing_Touching,
        Timing_Overlapping,
        Timing_NegativeDuration,
        Timing_TooShort,
        Timing_TooLong,
        Timing_OutOfOrder,
        Lines_Empty,
        Lines_3,
        Lines_4Plus,
        /// <summary>
        /// Mismatched codes can be counted with CheckForUnbalancedMarkers.
        /// </summary>
        Format_MismatchedCodes,
        Format_TooManyCodes,
        Format_ContainsPositioning,
        Format_ContainsColor,
        Format_ContainsItalics,
        Format_ContainsBolding,
        Format_ContainsUnderlining,
        Format_ContainsExtraWhitespace
    }

    public enum NewlineType
    {
        Unknown,
        Windows,
        Linux,
        Mac,
        Mixed
    }
}
