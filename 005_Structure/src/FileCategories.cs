namespace Structure
{
    /// <summary>
    /// Values of FileContent.FileCategory as the file lists ask for them: Media for pictures
    /// (the value of StructureEnums.FileCategory.Picture), RelevantFile for an article's ULD file.
    /// These are stored numbers and must not change.
    /// </summary>
    public enum FileCategories
    {
        Media = 1,
        RelevantFile = 2
    }
}
