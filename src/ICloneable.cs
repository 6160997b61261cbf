/// <summary>
/// Contract for producing a copy typed as T.
/// </summary>
public interface ICloneable<T>
{
	T Clone();
}
