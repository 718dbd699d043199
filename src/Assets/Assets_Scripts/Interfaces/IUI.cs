/// <summary>
/// Exposes a read-only IsCreated flag and a parameterless Create method for implementers.
/// </summary>
public interface IUI{
  bool IsCreated{ get;}
  void Create();
}
