namespace Structure
{
    /// <summary>
    /// One text changed by Helper.ImportCSV: the row's ids (columns 0, 1 and 3 of the table), the
    /// language column, the text before and after, the kind of change and the row's column 2.
    /// </summary>
    public class TranslationChange
    {
        public TranslationChange(int articleId, int languageId, int typeId, int settingId, string oldValue, string newValue, string changeType, string typeName)
        {
            ArticleId = articleId;
            LanguageId = languageId;
            TypeId = typeId;
            SettingId = settingId;
            OldValue = oldValue;
            NewValue = newValue;
            ChangeType = changeType;
            TypeName = typeName;
        }

        public int ArticleId { get; private set; }

        public int LanguageId { get; private set; }

        public int TypeId { get; private set; }

        public int SettingId { get; private set; }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }

        public string ChangeType { get; private set; }

        public string TypeName { get; private set; }
    }
}
