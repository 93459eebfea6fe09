namespace Elvotix.Environment.TestTool.Common.Primitives
{
    /// <summary>
    /// Decides whether an item passes a filter.
    /// </summary>
    public interface IItemFilter<T>
    {
        bool Match(T item);
    }
}
