namespace BlackBoxEmail
{
    /// <summary>
    /// Values start at 1, so a default of zero matches no provider.
    /// </summary>
    public enum EmailServiceProvider
    {
        Gmail = 1,
        Graph = 2,
        Smtp = 3,
        SparkPost = 4,
        Yahoo = 5,

        // Names the settings screen uses for the same providers.
        Outlook = Graph,
        Sparkpost = SparkPost
    }
}
