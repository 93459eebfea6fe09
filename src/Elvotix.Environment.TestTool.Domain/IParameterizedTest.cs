namespace Elvotix.Environment.TestTool.Domain
{
    /// <summary>
    /// A test that runs with parameters of type <typeparamref name="TParameters"/>; the test factory
    /// sets them before the test runs.
    /// </summary>
    public interface IParameterizedTest<TParameters> : ITest
    {
        TParameters Parameters { get; set; }
    }
}
