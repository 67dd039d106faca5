/// <summary>
/// Reads and writes a T; the reader and the writer must agree on the format.
/// </summary>
public interface ISerializer<T> : IExternalReader<T>, IExternalWriter<T> {

}
