namespace Forum.Data
{
    using Forum.Data.Model;

    /// <summary>
    /// The concrete class of the abstract DataItem that its mapping names.
    /// </summary>
    public class DataItemProxy : DataItem
    {
    }
}
