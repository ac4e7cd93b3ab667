namespace Common
{
    /// <summary>The kind of entry being posted.</summary>
    public enum EntryEnum
    {
        Add,
        Edit,
        Delete
    }
}
