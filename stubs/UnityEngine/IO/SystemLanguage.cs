// Stand-in for UnityEngine.SystemLanguage: the languages the game names.
namespace UnityEngine
{
	public enum SystemLanguage { English, German }
}
