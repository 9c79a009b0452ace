namespace WpfDatabasePrep
{
    /// <summary>
    /// A combo box entry: Key is what the code tests ("False"/"True"/"Strict", "getlist", a server
    /// name), Text is what the list shows.
    /// </summary>
    public class ComboItems
    {
        public ComboItems(string key, string text)
        {
            Key = key;
            Text = text;
        }

        public string Key { get; }

        public string Text { get; }

        public override string ToString() => Text;
    }
}
