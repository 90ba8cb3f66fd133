namespace Utility.Model
{
    /// <summary>
    /// An item of a selection list: the name shown and whether it is the chosen one.
    /// </summary>
    public class IDModel
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }
    }
}
