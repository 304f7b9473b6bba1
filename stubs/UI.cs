// Stand-in for the Unity engine's UI text, which these machines lack.
namespace UnityEngine.UI;

public class Text : UnityEngine.Component { public string text; }
