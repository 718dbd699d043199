/// <summary>
/// Declares one argument-free ResetObject method that implementing types must provide.
/// </summary>
public interface IResetable{
	void ResetObject();
}
